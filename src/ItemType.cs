/// <summary>
/// The kind of an item, held in ItemInfo.Type; None is the default.
/// </summary>
public enum ItemType
{
    None,
    Coin,
    MushRoom,
    Flower,
    UnknowItem,
    HiddenObjects,
    MagicDoor
}
