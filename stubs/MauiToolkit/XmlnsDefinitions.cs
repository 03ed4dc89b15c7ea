// Stands in for CommunityToolkit.Maui's XML namespace mapping: http://schemas.microsoft.com/dotnet/2022/maui/toolkit
// names the CommunityToolkit.Maui.Behaviors types below.
[assembly: Microsoft.Maui.Controls.XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
