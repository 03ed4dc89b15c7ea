/*
 * Carries a list of ReorderItem entries, each pairing a section id with an order.
 */
namespace AlveRex.Shared.Dtos;

public record ReorderRequest(List<ReorderItem> Items);
