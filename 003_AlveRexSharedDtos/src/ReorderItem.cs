/*
 * Immutable pair of a section id and its order, compared by value.
 */
namespace AlveRex.Shared.Dtos;

public record ReorderItem(int SectionId, int Order);
