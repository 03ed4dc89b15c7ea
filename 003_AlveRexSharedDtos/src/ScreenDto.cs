/*
 * Screen record; record equality compares the Sections list by reference, not its contents.
 */
namespace AlveRex.Shared.Dtos;

public record ScreenDto(int Id, string Key, string Title, List<SectionDto> Sections);
