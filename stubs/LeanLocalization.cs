// Stand-in for Lean Localization (namespace Lean.Localization): a plain stand-in so the project's code runs
// without the real library. No phrase tables are loaded, so every translation is missing.
namespace Lean.Localization
{
    public class LeanTranslation
    {
        public string Text;
    }

    public static class LeanLocalization
    {
        public static string CurrentLanguage;

        public static LeanTranslation GetTranslation(string name) { return null; }
    }
}
