/*
 * Records every message Unity logs once Init has run, and sets a sticky static error flag when an
 * error, assert or exception arrives. Messages containing "<RI.Hid>" do not set the flag. When the
 * flag is raised, an IMGUI window pops up that lists all recorded messages, colored by log type.
 * The component's enabled flag is the window's visibility, because OnGUI runs only while the
 * behaviour is enabled. The Send button builds a version line plus every message and hands it to
 * the mail client through a mailto URL. PauseMenu reads the static flag through IsInErrorState to
 * choose its save hint.
 */
namespace NowhereProphet.Views
{
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    public class DebugConsoleLog : MonoBehaviour
    {
        private bool initialized;
        private List<Log> logs;
        private Vector2 scrollPosition;
        /// <summary>
        /// Window title, drawn with IMGUI rich-text bold tags.
        /// </summary>
        private GUIContent windowHeader = new GUIContent("<b>Error Console - Warning: Game no longer saves</b>");

        /// <summary>
        /// Static, so one flag is shared by every instance. Once set, it stays true until Init or
        /// OnDestroy clears it.
        /// </summary>
        private static bool isInErrorState = false;
        /// <summary>
        /// Covers all five LogType values, so the dictionary lookup in DrawWindow never misses a
        /// key.
        /// </summary>
        private static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>()
        {
            { LogType.Log, Color.white },
            { LogType.Error, Color.red },
            { LogType.Exception, Color.red },
            { LogType.Assert, Color.white },
            { LogType.Warning, Color.yellow },
        };

        /// <summary>
        /// Pixel gap kept between the window and each screen edge.
        /// </summary>
        private const int margin = 40;
        private GUIContent labelClose = new GUIContent("Close Window", "Close the log window.");
        private GUIContent labelSend = new GUIContent("Send Logfile", "Send log to the developer.");
        private Rect windowRect;
        private const int windowWidth = 600;
        private GUIStyle windowStyle;
        private const float buttonWidth = 300f;

        /// <summary>
        /// One captured log entry, with fields copied from the logMessageReceivedThreaded callback.
        /// </summary>
        private struct Log
        {
            public string message;
            public string stackTrace;
            public LogType type;

            /// <summary>
            /// Only exceptions append their stack trace; errors and asserts show just the message.
            /// </summary>
            public string GetLogString()
            {
                if (type == LogType.Exception)
                    return message + "\n" + stackTrace;
                return message;
            }
        }

        public static bool IsInErrorState()
        {
            return isInErrorState;
        }

        /// <summary>
        /// Show(false) runs first so the window stays hidden until an error arrives. The log
        /// subscription comes last, after the list exists that HandleLog writes into.
        /// </summary>
        public void Init()
        {
            Show(false);

            logs = new List<Log>();
            // A y offset of float.MaxValue is clamped by GUILayout to the bottom of the content,
            // so the view opens on the newest entry.
            scrollPosition = new Vector2(0, float.MaxValue);
            isInErrorState = false;
            initialized = true;

            // The threaded variant reports messages logged from any thread, not only the main
            // thread.
            Application.logMessageReceivedThreaded += HandleLog;
        }

        /// <summary>
        /// Unsubscribes from the static Application event and clears the shared flag, so a later
        /// instance starts without an error state.
        /// </summary>
        private void OnDestroy()
        {
            Application.logMessageReceivedThreaded -= HandleLog;
            isInErrorState = false;
        }

        /// <summary>
        /// Every message is stored, warnings and plain logs included, but only error-type messages
        /// raise the flag and open the window. The flag is OR'ed, so a later non-error message
        /// never clears it.
        /// </summary>
        private void HandleLog(string message, string stackTrace, LogType type)
        {
            bool isError = IsErrorType(type, message);
            isInErrorState = isInErrorState || isError;

            Log log = new Log()
            {
                message = message,
                stackTrace = stackTrace,
                type = type
            };
            logs.Add(log);

            if (isError)
                Show(true);
        }

        /// <summary>
        /// Log and Warning never count. Error, Assert and Exception count unless the message
        /// contains the "&lt;RI.Hid&gt;" marker.
        /// </summary>
        private bool IsErrorType(LogType logType, string message)
        {
            switch (logType)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    // Ignore some RewierdInput HID assert stuff
                    return !message.Contains("<RI.Hid>");
                default:
                    return false;
            }
        }

        /// <summary>
        /// The sound and the jump to the newest entry happen only on a hidden-to-shown change.
        /// Calling Show(true) while already visible only reassigns enabled.
        /// </summary>
        public void Show(bool doShow)
        {
            if (!enabled && doShow)
            {
                SoundManager.PlaySfx("UIWindowOpen");
                scrollPosition = new Vector2(0, float.MaxValue);
            }

            enabled = doShow;
        }

        private void OnGUI()
        {
            if (!initialized)
                return;

            // Rebuilt every frame from the screen size, so the window follows resolution changes.
            // On 1920x1080 it is 600x1000 at (40,40); on a 500-pixel-wide screen the width drops
            // to 420.
            windowRect = new Rect(margin, margin, Mathf.Min(Screen.width - margin * 2, windowWidth), Screen.height - margin * 2);
            InitStyles();

            windowRect = GUILayout.Window(123456, windowRect, DrawWindow, windowHeader, windowStyle);
        }

        /// <summary>
        /// Runs its body once, because windowStyle is cached after the first call. It is called
        /// from OnGUI, where GUI.skin is available. The same dark texture and warning text color go
        /// to all eight style states, so hovering or focusing the window changes nothing.
        /// </summary>
        private void InitStyles()
        {
            if (windowStyle != null)
                return;

            windowStyle = GUI.skin.window;
            windowStyle.normal.background = (Texture2D)Resources.Load("EditorTextures/boxDark");
            windowStyle.hover.background = windowStyle.normal.background;
            windowStyle.active.background = windowStyle.normal.background;
            windowStyle.focused.background = windowStyle.normal.background;
            windowStyle.onNormal.background = windowStyle.normal.background;
            windowStyle.onHover.background = windowStyle.normal.background;
            windowStyle.onActive.background = windowStyle.normal.background;
            windowStyle.onFocused.background = windowStyle.normal.background;
            windowStyle.fontSize = 15;
            windowStyle.normal.textColor = Config.warningColor;
            windowStyle.hover.textColor = windowStyle.normal.textColor;
            windowStyle.active.textColor = windowStyle.normal.textColor;
            windowStyle.focused.textColor = windowStyle.normal.textColor;
            windowStyle.onNormal.textColor = windowStyle.normal.textColor;
            windowStyle.onHover.textColor = windowStyle.normal.textColor;
            windowStyle.onActive.textColor = windowStyle.normal.textColor;
            windowStyle.onFocused.textColor = windowStyle.normal.textColor;
        }

        /// <summary>
        /// Each entry is a label tinted by its type's color. contentColor is reset to white after
        /// the scroll view so the buttons don't inherit the last entry's tint.
        /// </summary>
        private void DrawWindow(int windowID)
        {
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);

            if (logs != null)
            {
                for (int i = 0; i < logs.Count; i++)
                {
                    Log log = logs[i];
                    GUI.contentColor = logTypeColors[log.type];
                    GUILayout.Label(log.GetLogString());
                }
            }

            GUILayout.EndScrollView();
            GUI.contentColor = Color.white;

            GUILayout.BeginHorizontal();

            if (GUILayout.Button(labelSend, GUILayout.Width(buttonWidth)))
                SendLog();

            if (GUILayout.Button(labelClose, GUILayout.Width(buttonWidth)))
                Show(false);

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// The first line is the version: "Version Unknown!" when the "version" text asset is
        /// missing, otherwise "v" plus its text and " (Demo)" when Config.conferenceVersion is set
        /// (text "X" in a demo gives "vX (Demo)"). Each stored entry follows on its own line.
        /// </summary>
        private void SendLog()
        {
            StringBuilder messageBuilder = new StringBuilder();

            TextAsset versionFile = Resources.Load("version") as TextAsset;
            if (versionFile == null)
            {
                messageBuilder.AppendLine("Version Unknown!");
            }
            else
            {
                messageBuilder.AppendLine("v" + versionFile.text + (Config.conferenceVersion ? " (Demo)" : string.Empty));
            }

            if (logs != null)
            {
                for (int i = 0; i < logs.Count; i++)
                {
                    messageBuilder.AppendLine(logs[i].GetLogString());
                }
            }

            // The body starts with a placeholder asking the player to describe the error, then the
            // assembled log.
            SendBugMail("bugs@game-studio.example", "Nowhere Prophet Error Log",
                "[PLEASE PROVIDE INFO ON WHEN AND HOW THE ERROR APPEARED]\n\n" +
                "Logfile:\n\n" +
                messageBuilder.ToString());
        }

        /// <summary>
        /// Subject and body are percent-escaped so spaces, newlines, '&amp;' and '?' in the log
        /// don't break the mailto query string. Application.OpenURL passes the URL to the system's
        /// mail handler.
        /// </summary>
        private void SendBugMail(string email, string subject, string body)
        {
            subject = System.Uri.EscapeDataString(subject);
            body = System.Uri.EscapeDataString(body);

            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }
    }
}
