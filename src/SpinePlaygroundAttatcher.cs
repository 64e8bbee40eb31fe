/*
 * Attaches GameObjects to Spine slots at Start. Each entry's name both finds the slot on
 * _spineToAttatch and names the GameObjectAttachment wrapping its object, which replaces the
 * slot's current attachment.
 */
using UnityEngine;
using System;
using Spine;

[Serializable]
public class PlaygroundAttatchment
{
    public GameObject _attatchObject;
    public string _attatchmentName = string.Empty;

    public string AttatchmentName
    {
        get
        {
            return _attatchmentName;
        }
    }

    public GameObject AttatchObject
    {
        get
        {
            return _attatchObject;
        }
    }
}

public class SpinePlaygroundAttatcher : MonoBehaviour
{
    public SkeletonAnimation _spineToAttatch;

    public PlaygroundAttatchment[] _attatchments;

    // Use this for initialization
    void Start()
    {
        foreach (PlaygroundAttatchment attatchment in _attatchments)
        {
            Slot slot = _spineToAttatch.skeleton.FindSlot(attatchment.AttatchmentName);
            // Runs only once, so later changes to the entries are not applied.
            slot.attachment = new GameObjectAttachment(attatchment.AttatchObject, attatchment.AttatchmentName);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
