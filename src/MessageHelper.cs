/*
 * Wrappers that turn a string into an on-screen message. DisplayNotification shows a quick
 * notification with a character portrait, and DisplayMessage adds a log entry with an optional
 * colour.
 */
using TaleWorlds.Library;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace AnotherCheerMod
{
    internal static class MessageHelper
    {
        internal static void DisplayNotification(string msg, BasicCharacterObject character)
        {
            InformationManager.AddQuickInformation(new TextObject(msg), 0, character, "");
        }

        internal static void DisplayMessage(string msg)
        {
            InformationManager.DisplayMessage(new InformationMessage(msg));
        }

        internal static void DisplayMessage(string msg, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(msg, color));
        }
    }
}
