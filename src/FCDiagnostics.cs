/*
 * Shows on-screen particle and memory figures, refreshed every 30th frame. Particle totals come
 * from a scan of the particle systems in the scene. Memory figures come from values that
 * FCMemoryDebug samples on a thread, which Awake starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class FCDiagnostics : MonoBehaviour
{
    public Text _particleInfo;
    public Text _memoryInfo;

    public int _particleLimit = 5000;

    void Awake()
    {
        FCMemoryDebug.init();
    }

    // Update is called once per frame
    void Update()
    {
        // Limits the FindObjectsOfType scan to every 30th frame.
        if (Time.frameCount % 30 != 0) return;

        UpdateParticleInfo();
        UpdateMemoryInfo();
    }

    private void UpdateMemoryInfo()
    {
        // Both byte counts are shown in megabytes; e.g. 524288000 bytes free shows as 500.00.
        _memoryInfo.text = string.Format("Memory (mb): {0:N2} / {1:N2}", FCMemoryDebug.Free / 1024f / 1024f, FCMemoryDebug.Used / 1024f / 1024f);
    }

    private void UpdateParticleInfo()
    {
        _particleInfo.text = string.Empty;

        var particleSystems = UnityEngine.Object.FindObjectsOfType<ParticleSystem>();

        var totalParticles = 0;
        var worstOffender = string.Empty;
        var worstOffenderParticles = 0;

        foreach (var particleSystem in particleSystems)
        {
            // Strict greater-than keeps the first of any systems tied for the largest count.
            if (particleSystem.particleCount > worstOffenderParticles)
            {
                worstOffenderParticles = particleSystem.particleCount;
                worstOffender = particleSystem.name;
            }
            totalParticles += particleSystem.particleCount;
        }
        _particleInfo.color = Color.white;
        _particleInfo.text += "Total particles: " + totalParticles + "\n";
        // The text turns red and names the largest system only once the total reaches
        // _particleLimit.
        if (!string.IsNullOrEmpty(worstOffender) && totalParticles >= _particleLimit)
        {
            _particleInfo.color = Color.red;
            _particleInfo.text += "Worst offender: " + worstOffender + "\n";
            _particleInfo.text += "   with: " + worstOffenderParticles + "\n";
        }
    }
}
