using UnityEngine;

using TabTale;

namespace TabTale.Zenmenia
{
    public class Test : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            // Clears Unibill's stored transactions every time this object starts.
            Unibiller.clearTransactions();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
