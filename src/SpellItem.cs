/*
 * Animates a spell slot's highlight. Each frame, an unused slot eases a blend factor toward 1
 * while selected and toward 0 otherwise, fading the round image and tinting the circle. Use locks
 * the slot in its used look and plays a child particle effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellItem : MonoBehaviour
{
    public Image round;
    public Image circle;
    public bool selected;
    public float smooth;

    public bool used;

    public Spell spell;

    [TextArea]
    public string description;

    private Material circleMat;

    [ColorUsage(true, true)]
    public Color focusRound;
    [ColorUsage(true, true)]
    public Color usedRound;
    [ColorUsage(true, true)]
    public Color focusCircle;

    private float t;

    void Start()
    {
        // A per-instance material copy keeps this tint off other images that share the source
        // material.
        circleMat = new Material(circle.material);
        circle.material = circleMat;
    }

    void Update()
    {
        // Once used, the colors set by Use are no longer overwritten.
        if (used) return;

        // Eases t toward its target by a share of the remaining gap each frame. With smooth 10 at
        // 60 fps, t closes about a sixth of the gap per frame.
        t = Mathf.Lerp(t, selected ? 1f : 0f, Time.deltaTime * smooth);

        var color = focusRound;
        color.a *= t;
        round.color = color;

        circleMat.SetColor("_Color", Color.Lerp(Color.white, focusCircle, t));
    }

    public void Use()
    {
        used = true;

        round.color = usedRound;
        circleMat.SetColor("_Color", Color.white);
        GetComponentInChildren<ParticleSystem>().Play();
    }
}
