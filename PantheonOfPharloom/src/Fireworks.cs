using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

/// <summary>
/// Builds a one-shot burst of particles entirely in code and removes its GameObject once every
/// particle has died. CreateFirework sets Size and Color before Awake runs. Awake scales speed,
/// particle size, count, shape and drift by Size. Start waits one frame, then plays the burst and
/// destroys the object when the system is no longer alive.
/// </summary>
public class Fireworks : MonoBehaviour
{
    private ParticleSystem ps;

    public float Size = 1f;
    public Color Color = Color.white;
    public static GameObject CreateFirework(Vector3 position, float size, Color color, Transform parent = null)
    {
        var go = new GameObject("CodeFirework");
        if (parent != null)
        {
            go.transform.SetParent(parent, true);
        }

        go.transform.position = position;
        // Inactive until Size and Color are set, so Awake, which runs on activation, uses them.
        go.SetActive(false);
        var comp = go.AddComponent<Fireworks>();
        // Size is clamped to at least 0.01 because every particle setting below is multiplied by
        // it.
        comp.Size = Mathf.Max(0.01f, size);
        comp.Color = color;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Awake runs once CreateFirework activates the object, after it has assigned Size and Color.
    /// </summary>
    void Awake()
    {
        this.ps = gameObject.AddComponent<ParticleSystem>();

        var renderer = gameObject.GetComponent<ParticleSystemRenderer>();
        renderer.renderMode = ParticleSystemRenderMode.Billboard;
        renderer.alignment = ParticleSystemRenderSpace.World;
        renderer.sortMode = ParticleSystemSortMode.OldestInFront;

        var main = ps.main;
        main.loop = false;
        main.duration = 1.2f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.8f, 1.6f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(4f * this.Size, 8f * this.Size);
        main.startSize = new ParticleSystem.MinMaxCurve(0.06f * this.Size, 0.18f * this.Size);
        main.startColor = this.Color; 
        main.gravityModifier = 0f; 
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 1000;

        var emission = ps.emission;
        emission.rateOverTime = 0f; 
        // There is one burst at time 0, with 60–120 particles scaled by Size and cast to short.
        // For example, Size 1 gives 60–120 particles, while Size 0.01 truncates to 0–1.
        emission.SetBursts(new ParticleSystem.Burst[]
        {
            new ParticleSystem.Burst(0f, (short)(60f * this.Size), (short)(120f * this.Size), 1, 0f)
        });

        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Sphere;
        shape.radius = 0.1f * this.Size;

        var colorOverLifetime = ps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        var gradient = new Gradient();
        // The colour keys hold the tint constant, and the alpha keys fade each particle from
        // opaque to transparent over its lifetime.
        gradient.SetKeys(
            new[] { new GradientColorKey(this.Color, 0f), new GradientColorKey(this.Color, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) }
        );
        colorOverLifetime.color = gradient;

        _ = ps.trails;

        var vel = ps.velocityOverLifetime;
        vel.enabled = true;
        // The random drift is applied in local space, while positions are simulated in world
        // space. Each axis gets ±2×Size.
        vel.space = ParticleSystemSimulationSpace.Local;
        vel.x = new ParticleSystem.MinMaxCurve(-2f * this.Size, 2f * this.Size);
        vel.y = new ParticleSystem.MinMaxCurve(-2f * this.Size, 2f * this.Size);
        vel.z = new ParticleSystem.MinMaxCurve(-2f * this.Size, 2f * this.Size);

        try
        {
            var shader = Shader.Find("Sprites/Default");
            var mat = new Material(shader);
            mat.SetFloat("_Mode", 0); 
            mat.SetColor("_TintColor", this.Color);
            renderer.material = mat;
        }
        catch
        {
        }
    }

    IEnumerator Start()
    {
        // Waiting one frame lets Awake's setup settle. Color is then applied again just before
        // Play.
        yield return null;
        if (this.ps == null)
        {
            yield break;
        }
        var main = ps.main;
        main.startColor = this.Color;
        this.ps.Play();
        // Loops until all particles, including any in children, have expired. The null check stops
        // the loop if the system was destroyed during the wait.
        while (this.ps != null && this.ps.IsAlive(true))
        {
            yield return null;
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A null, empty or unparseable HTML colour string returns fallback instead of throwing.
    /// </summary>
    public static Color ParseColor(string htmlColor, Color fallback)
    {
        if (string.IsNullOrEmpty(htmlColor))
        {
            return fallback;
        }

        return ColorUtility.TryParseHtmlString(htmlColor, out Color parsed) ? parsed : fallback;
    }
}
