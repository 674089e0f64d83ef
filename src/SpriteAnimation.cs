/*
 * Steps through a sprite array on a timer. After the last frame it either hides the object, loops
 * back to the first frame, or holds the last one. Activate restarts it, and clearing isActive
 * freezes the current frame.
 */
using UnityEngine;

public class SpriteAnimation : MonoBehaviour
{
    public bool isActive;
    public bool animateWhenPaused;
    public float delay = 0.08f;

    public bool hideWhenComplete = true;
    public bool loop = true;

    public float timer;
    public Sprite[] frames;
    public int frame;

    private void Update()
    {
        if(isActive)
        {
            if(animateWhenPaused)
            {
                timer += Time.unscaledDeltaTime;
            }
            else
            {
                timer += Time.deltaTime;
            }
            if (timer > delay)
            {
                // On the last frame, hideWhenComplete takes priority over loop. With neither flag
                // set, the last frame stays shown.
                if(frame != frames.Length - 1)
                {
                    SetFrame(frame + 1);
                }
                else
                {
                    if(hideWhenComplete)
                    {
                        isActive = false;
                        gameObject.SetActive(false);
                    }
                    else if(loop)
                    {
                        SetFrame(0);
                    }
                }
            }
        }
    }
    public void Activate()
    {
        gameObject.SetActive(true);
        isActive = true;
        SetFrame(0);
    }
    public void SetFrame(int newFrame)
    {
        // Resetting the timer instead of subtracting discards any overshoot, so each frame shows
        // for at least delay, which is 0.08 s by default.
        timer = 0;
        frame = newFrame;
        GetComponent<SpriteRenderer>().sprite = frames[newFrame];
    }
}
