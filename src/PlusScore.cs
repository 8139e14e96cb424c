/*
 * An empty MonoBehaviour marking the PlusScore object that BuildScene makes.
 */
using UnityEngine;

public class PlusScore : MonoBehaviour {
}
