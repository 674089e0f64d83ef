/*
 * Shows a floating damage number that bobs, starts fading at 0.2 s and destroys itself after 1 s.
 * SetText must be called after spawning to set the text and its starting colour.
 */
using TMPro;
using UnityEngine;

public class GameText : MonoBehaviour
{
    public TextMeshPro textmeshPro;
    public float timer;
    public Color color;
    private void Awake()
    {
        textmeshPro = GetComponent<TextMeshPro>();
        timer = 0;
    }
    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > 0.2f)
        {
            // Starting from full alpha at 0.2 s and losing 2 per second, the text is invisible by
            // about 0.7 s.
            color.a -= Time.deltaTime * 2;
            if (color.a < 0)
            {
                color.a = 0;
            }
        }
        textmeshPro.color = color;
        transform.position = new Vector3(transform.position.x, transform.position.y + Mathf.Sin(timer * 10) * 0.005f, transform.position.z);
        if (timer > 1)
        {
            Destroy(gameObject);
        }
    }

    public void SetText(string text, Color color)
    {
        timer = 0;
        textmeshPro.SetText(text);
        textmeshPro.color = color;
        this.color = color;
    }
}
