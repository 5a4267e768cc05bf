/*
 * Holds one selectable character. The IDs, icon and prefabs are set in the inspector.
 * UnlockCharacterManager rewrites the name, flavor, price, unlock type, character type and the
 * owned and seen flags from item config and inventory data.
 */
using UnityEngine;
using UnityEngine.UI;

using TabTale;
using strange.extensions.signal.impl;

public enum EUnlockType
{
    WithScore,
    WithHoney
}

public enum ECharacterType
{
    Normal,
    Mystery
}

[System.Serializable]
public class UnlockCharacterData
{

    public string Name;
    public string GameID;
    public string StoreID;
    public Sprite Icon;

    public EUnlockType UnlockType;

    public ECharacterType CharacterType;

    public int Price;
    public string LocalizedPrice;

    public string GameName;
    public string GameFlavor;

    public bool owned;
    public bool seen;

    public Transform CharSelectionPrefab;
    public Transform InGameModelPrefab;
    public Transform InGameRushModelPrefab;
    public Transform MysteryModel;

    public ItemConfigData itemConfig;
}
