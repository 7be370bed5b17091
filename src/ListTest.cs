/*
 * Keeps a string list: ClearList empties it, AddList appends "123", and ShowFirst writes the first
 * entry to the Text field, or "null" when the list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ListTest : MonoBehaviour
{
    public List<string> testList;

    public Text text;
    
    // Use this for initialization
    void Start()
    {
        // Replaces any list set in the Inspector, so entries always start empty.
        testList = new List<string>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClearList()
    {
        testList = new List<string>();
    }

    public void AddList()
    {
        testList.Add("123");
    }

    public void ShowFirst()
    {
        if (testList.Count > 0)
        {
            text.text = testList[0];
        }
        else
        {
            text.text = "null";
        }
    }
}
