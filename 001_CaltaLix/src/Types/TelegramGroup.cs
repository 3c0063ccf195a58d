/*
 * Two groups: Debug is 0 and Common is 1.
 */
namespace CaltaLix.Types;
public enum TelegramGroup
{
    Debug,
    Common
}
