/*
 * Scrolls a texture vertically on two meshes in turn. Each time offsetY passes 1, it wraps and the
 * other mesh takes over, while the previous mesh keeps its last offset.
 */
using UnityEngine;

public class MapHauteUVAnimation : MonoBehaviour
{
    public MeshRenderer MeshFirst;
    public MeshRenderer MeshSecond;

    private float offsetY = 0f;
    public float speed = 3f;
    private bool isPlayMeshFirst = true;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // With speed 3, offsetY gains 1 every 3 seconds, and each wrap switches meshes. A negative
        // speed counts down instead, so the wrap at 0 fires.
        offsetY += Time.deltaTime / speed;
        if (offsetY > 1f)
        {
            offsetY = 0f;
            isPlayMeshFirst = !isPlayMeshFirst;
        }

        if (offsetY < 0f)
        {
            offsetY = 1f;
            isPlayMeshFirst = !isPlayMeshFirst;
        }

        if (isPlayMeshFirst) {
            MeshFirst.material.mainTextureOffset = new Vector2(0f, offsetY);
        } else {
            MeshSecond.material.mainTextureOffset = new Vector2(0f, offsetY);
        }
    }
}
