// Stand-in for UnityEngine.RuntimePlatform and SystemLanguage (Unity engine): plain enums with Unity's values.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, only six platforms are defined.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Unknown = 42
    }
}
