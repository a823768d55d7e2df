// Plain stand-in for Wwise's sound engine: posted and stopped sounds are recorded by event id.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    static uint nextPlayingId = 1;
    static readonly Dictionary<uint, uint> playing = new Dictionary<uint, uint>();

    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        Records.Add("sound " + in_eventID);
        playing[nextPlayingId] = in_eventID;
        return nextPlayingId++;
    }

    public static void StopPlayingID(uint in_playingID)
    {
        if (playing.TryGetValue(in_playingID, out var eventId)) Records.Add("sound stopped " + eventId);
    }
}
