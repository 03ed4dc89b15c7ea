namespace AlveRex.Catalog.Services;

/// <summary>A surah as the Quran audio API lists it; Makkia is 1 for a Meccan surah.</summary>
public record QuranSurahDto(int Id, string Name, int Makkia);
