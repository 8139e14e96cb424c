using UnityEngine;

public class ItemInfo : MonoBehaviour {
    #region public proprties
    public ItemType Type;
    public int Score;
    public Sprite NewSprite;
    /// <summary>
    /// The hidden objects that NewObject brings out. A magic door's first one is its exit.
    /// </summary>
    public GameObject[] NewObjects = new GameObject[0];
    #endregion

    /// <summary>
    /// Brings out the hidden objects and, where NewSprite is set, shows it in place of the old one,
    /// so the block is changed rather than destroyed.
    /// </summary>
    public void NewObject()
    {
        foreach (GameObject obj in NewObjects)
        {
            obj.SetActive(true);
        }
        if (NewSprite != null)
        {
            GetComponent<SpriteRenderer>().sprite = NewSprite;
        }
    }
}
