/*
 * Holds a cycle of asset sets for one animal and, on OnClick, passes itself to the handler
 * assigned to ShowRealCard. That handler reads the current set with GetAnimalAssets and then calls
 * IncrementCurrentIdx, so successive clicks step through the list.
 */
using System;
using UnityEngine;

public class AnimalCard : MonoBehaviour {
   

    // DATA

    [Serializable]
    public struct AnimalAssets
    {
        public string audioName;
        public string imageName;
        public string nameKey;
    }

    public string _animalName;
    public AnimalCard.AnimalAssets[] _assetList;

    // EVENTS

    public System.Action<AnimalCard> ShowRealCard;

    // LOCAL VARIABLES

    private int _currentIdx;

    // GET SET

    public string AnimalName { get { return _animalName; } }
    public AnimalCard.AnimalAssets[] AssetList { get { return _assetList; } }
    public int CurrentIdx { get { return _currentIdx; } }

    // MONOBEHAVIOUR METHODS

    private void Awake()
    {
        _currentIdx = 0;
    }

    // BUTTON EVENTS

    private void OnClick()
    {
        ShowRealCard(this);       
    }

    // PUBLIC METHODS

    public AnimalCard.AnimalAssets GetAnimalAssets()
    {
        return _assetList[_currentIdx];
    }

    public void IncrementCurrentIdx()
    {
        // The index wraps to the start: with three entries, index 2 becomes (2 + 1) % 3 = 0.
        _currentIdx = (_currentIdx + 1) % _assetList.Length;
    }
}
