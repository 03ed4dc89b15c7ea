/*
 * Immutable audit entry: admin email, action, IP address and creation timestamp.
 */
namespace AlveRex.Shared.Dtos;

public record AuditLogDto(int Id, string AdminEmail, string Action, string IpAddress, DateTime CreatedAt);
