/*
 * Defines five named states; Normal is first, so it is the default value.
 */
namespace EvteVia
{
    enum TabStatus
    {
        Normal, Hover, Press, Disable, Focus
    }
}
