/*
 * Holds an int array and a string as fields that can be edited in the inspector.
 */
using UnityEngine;

public class MyExampleScript : MonoBehaviour {

    public int[] intArray = new int[] { 1, 2, 3, 4, 5 };
    public string myString = "myString";
}
