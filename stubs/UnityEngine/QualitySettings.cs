// Stand-in for UnityEngine.QualitySettings: the chosen quality level, kept as a value.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
