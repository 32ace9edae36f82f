/*
 * Breaks a piece into fragments that shrink away and sound on impact. SplitterScript.Init spreads
 * amount SplitterPart objects around its own transform and schedules the whole group for removal,
 * and each part's Init applies the texture and starts Shrink. Separately, a fast 2D collision on a
 * part picks a clip set from the other collider's tag and plays one clip through that part's
 * AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplitterPart : MonoBehaviour {

    /// <summary>
    /// Starting scale set by Init. The local of the same name in Shrink shadows it, so this field
    /// keeps the start value, which also scales impact volume.
    /// </summary>
    public float size;
    public float lifeTime;
    public new Renderer renderer;
    public AudioSource audioSource;
    public AudioClip[] sandClips, woodClips, wallClips;

    /// <summary>
    /// The clip set last played from, compared by reference to tell whether a playing sound came
    /// from the same surface.
    /// </summary>
    AudioClip[] audioClips;

    public void Init(float size, float lifeTime, Texture2D texture)
    {
        renderer.material.SetTexture("_MainTex", texture);
        this.size = size;
        this.lifeTime = lifeTime;
        StartCoroutine("Shrink");
    }

    IEnumerator Shrink()
    {
        float elapsedTime = 0f;
        float duration = lifeTime;
        float startSize = size;
        float endSize = 0.00001f;
        // Each frame the scale takes RSLerp.EaseInCubic's value for the elapsed time. Elapsed time
        // is clamped to duration, so the loop ends just after reaching it.
        while (elapsedTime < duration)
        {
            float size = RSLerp.EaseInCubic(startSize, endSize, elapsedTime, duration);
            transform.localScale = Vector3.one * size;
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Impacts with a relative speed below 8 make no sound.
        if (collision.relativeVelocity.magnitude < 8)
        {
            return;
        }
        if (SettingsView.instance.soundOn)
        {
            AudioClip[] clips = new AudioClip[0];
            if (collision.collider.tag == "soil")
            {
                clips = sandClips;
            }
            if (collision.collider.tag == "wood")
            {
                clips = woodClips;
            }
            if (collision.collider.tag == "wall")
            {
                clips = wallClips;
            }
            // Stone shares the wall clips. Any other tag leaves the empty array and returns below.
            if (collision.collider.tag == "stone")
            {
                clips = wallClips;
            }
            if (clips.Length == 0)
            {
                return;
            }
            // A sound from another surface is never cut off, while a sound from the same set is
            // replaced by a new clip.
            if (audioSource.isPlaying && audioClips != clips)
            {
                return;
            }
            audioClips = clips;
            AudioClip audioClip = audioClips[Random.Range(0, audioClips.Length)];
            // Rerolls so the same clip does not play twice in a row, unless the set holds a single
            // clip.
            while (audioClips.Length > 1 && audioClip == audioSource.clip)
            {
                audioClip = audioClips[Random.Range(0, audioClips.Length)];
            }
            audioSource.clip = audioClip;
            // Volume grows with impact speed and starting size. For example, speed 10 and size 0.5
            // give 10 × 0.02 × 0.5 = 0.1.
            audioSource.volume = (collision.relativeVelocity.magnitude) * 0.02f * size;
            audioSource.Play();
        }
    }
}

public class SplitterScript : MonoBehaviour {

    public SplitterPart prefab;

    public void Init(int amount, float radius, Texture2D texture)
    {
        // Parts live 1 to 2 seconds and are parented below, so destroying this object after 3
        // seconds removes them all once they have shrunk.
        Destroy(gameObject, 3f);
        float randomness = 9f;
        for (int i = 0; i < amount; i++)
        {
            // The first part is the object referenced by prefab itself, and later parts are its
            // clones.
            SplitterPart part = prefab;
            if (i > 0)
            {
                part = Instantiate(prefab);
            }
            float angle = Random.value * 360f;
            float distance = RSLerp.EaseOutQuad(1f, radius, Random.value, 1f);
            // Depth offset of 5 ± randomness/2, which gives a value between 0.5 and 9.5.
            float depth = 5f + Random.Range(-randomness/2f, randomness/2f);
            part.transform.SetParent(transform);
            part.transform.eulerAngles = Vector3.forward * angle;
            part.transform.localPosition = (Vector3.right * RSMath.Cos(angle) * distance) + (Vector3.up * RSMath.Sin(angle) * distance) + (Vector3.forward * depth);
            part.Init(Random.Range(0.2f, 1f), Random.Range(1f, 2f), texture);
        }
    }
}
