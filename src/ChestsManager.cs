using System;
using UnityEngine;

/// <summary>
/// The free chest: a gift is ready once hoursBetweenGifts have passed since the last one.
/// </summary>
public class ChestsManager : MonoBehaviour
{
    public static ChestsManager instance;

    public float hoursBetweenGifts = 4f;
    public long ticksLastGift;

    void Awake()
    {
        instance = this;
    }

    public bool IsAvailableGift()
    {
        return DateTime.Now.Ticks - ticksLastGift >= TimeSpan.FromHours(hoursBetweenGifts).Ticks;
    }
}
