/*
 * Plays one of three named clips on this object's Animation component when Q, W or E is pressed,
 * with Awake caching the component for PlayAnim.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour
{
    Animation myAnim;
    void Awake()
    {
        myAnim = GetComponent<Animation>();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Debug.Log("key");
            PlayAnim("clothes_01");
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            PlayAnim("clothes_04");
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            PlayAnim("clothes_05");
        }
    }

    void PlayAnim(string animName)
    {
        myAnim.GetClip(animName);
        // Makes the named state's clip the default so that the parameterless Play below starts
        // that clip.
        myAnim.clip = myAnim[animName].clip;
        Debug.Log(myAnim.clip);
        myAnim.Play();
        Debug.Log(myAnim.isPlaying);
    }
}
