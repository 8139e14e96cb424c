using UnityEngine;
using System.Collections;

public class DeadAfterTime : MonoBehaviour {
    public float TimeToLive = 3;

    /// <summary>
    /// The object is destroyed TimeToLive seconds after the first call.
    /// </summary>
    public void StartWeak()
    {
        StartCoroutine(DestroyDelay());
    }
    private IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(TimeToLive);
        Destroy(gameObject);
    }
}
