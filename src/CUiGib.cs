/*
 * Animates a UI fragment that flies off in a direction taken from its Y rotation, falls under
 * gravity, spins and fades, then destroys itself once its anchored Y drops below -20. Nothing
 * moves until Init has been called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUiGib : MonoBehaviour
{
    private float fade = 0.65f;
    private float speed = 9f;
    private float gravity = -2f;
    private Vector2 vel;
    private float rot;
    private bool initialized;
    private RectTransform xForm;
    private Image img;

    //======================================================================

    public void Init(float offset)
    {
        xForm = gameObject.GetComponent<RectTransform>();
        xForm.anchoredPosition = xForm.anchoredPosition + new Vector2(0f, offset);
        img = gameObject.GetComponent<Image>();
        // Direction from the Y Euler angle: 0° gives (0, 1) straight up, 90° gives (1, 0) to the
        // right.
        vel = new Vector2(Mathf.Sin(xForm.rotation.eulerAngles.y * Mathf.Deg2Rad), Mathf.Cos(xForm.rotation.eulerAngles.y * Mathf.Deg2Rad));
        // Spin of 100 to 300 degrees per second, with its direction chosen by a coin flip.
        rot = Random.Range(100f, 300f);
        if (Random.value > 0.5f)
        {
            rot = rot * -1f;
        }
        initialized = true;
    }


    void FixedUpdate()
    {
        if (initialized == true)
        {
            xForm.anchoredPosition = xForm.anchoredPosition + (vel * speed * Time.fixedDeltaTime);
            vel = vel + new Vector2(0f, gravity * Time.fixedDeltaTime);
            img.color = new Color(1f, 1f, 1f, img.color.a - (fade * Time.fixedDeltaTime));
            xForm.Rotate(new Vector3(0f, rot * Time.deltaTime, 0f));

            // Removal depends only on position; a fully faded gib keeps falling until it crosses
            // this line.
            if (xForm.anchoredPosition.y < -20f)
            {
                Destroy(gameObject);
            }
        }
    }
}
