/*
 * Two roles; User is 0, so an unset role reads as User.
 */
namespace CaltaLix.Models;

public enum Role
{
    User,
    Admin
}
