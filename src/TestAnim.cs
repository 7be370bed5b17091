using UnityEngine;

public class TestAnim : MonoBehaviour
{
    Animation myAnimation;


    // Use this for initialization
    void Start()
    {
        myAnimation = GetComponent<Animation>();
        // Plays the component's default clip; needs an Animation component here.
        myAnimation.Play();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
