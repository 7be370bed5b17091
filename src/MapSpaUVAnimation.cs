/*
 * Scrolls one renderer's texture horizontally, keeping offsetX between 0 and 1.
 */
using UnityEngine;

public class MapSpaUVAnimation : MonoBehaviour
{
    public MeshRenderer spaMeshRenderer;

    private float offsetX = 0f;
    /// <summary>
    /// The negative default makes offsetX fall by 1 every 5 seconds, so the wrap from below 0 back
    /// up to 1 is the one that fires.
    /// </summary>
    public float speed = -5f;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        offsetX += Time.deltaTime / speed;
        if (offsetX > 1f)
        {
            offsetX = 0f;
        }

        if (offsetX < 0f)
        {
            offsetX = 1f;
        }

        spaMeshRenderer.material.mainTextureOffset = new Vector2(offsetX, 0f);
    }
}
