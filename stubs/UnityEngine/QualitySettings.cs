// Stand-in for UnityEngine.QualitySettings: choosing a quality level changes nothing, as nothing is drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
