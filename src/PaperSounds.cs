/*
 * Lists the game's 31 sound clips as a SoundParameters asset and adds SoundManager overloads that
 * take a PaperSoundsEnum. GetSources returns the clips in declaration order, and SoundManager
 * keeps that array. The extensions cast the enum to int to index it, so each enum value has to
 * equal the position of its clip in the array.
 */
using UnityEngine;

public class PaperSounds : SoundParameters 
{
    /// <summary>
    /// HideInInspector only hides these from the default inspector; as public fields they are still
    /// serialized with the asset. Any clip left unassigned becomes a null entry, which
    /// SoundManager.Play and Stop skip without effect.
    /// </summary>
    [HideInInspector]public AudioClip interface_5prct;
    [HideInInspector]public AudioClip interface_barfill;
    [HideInInspector]public AudioClip interface_buy_stuff;
    [HideInInspector]public AudioClip interface_closemenu;
    [HideInInspector]public AudioClip interface_coinsindapocket;
    [HideInInspector]public AudioClip interface_countingmoney;
    [HideInInspector]public AudioClip interface_endgame;
    [HideInInspector]public AudioClip interface_openmenu;
    [HideInInspector]public AudioClip interface_returnmenu;
    [HideInInspector]public AudioClip interface_selectskin;
    [HideInInspector]public AudioClip interface_startgame;
    [HideInInspector]public AudioClip player_cutline;
    [HideInInspector]public AudioClip player_die;
    [HideInInspector]public AudioClip player_killother01;
    [HideInInspector]public AudioClip player_killother02;
    [HideInInspector]public AudioClip player_killother03;
    [HideInInspector]public AudioClip player_pickup01;
    [HideInInspector]public AudioClip player_pickup02;
    [HideInInspector]public AudioClip player_pickup03;
    [HideInInspector]public AudioClip player_start;
    [HideInInspector]public AudioClip player_swipe01;
    [HideInInspector]public AudioClip player_swipe02;
    [HideInInspector]public AudioClip player_swipe03;
    [HideInInspector]public AudioClip player_swipe04;
    [HideInInspector]public AudioClip player_swipe05;
    [HideInInspector]public AudioClip player_swipe06;
    [HideInInspector]public AudioClip zone_completed_1andless;
    [HideInInspector]public AudioClip zone_completed_1to5;
    [HideInInspector]public AudioClip zone_completed_5andmore;
    [HideInInspector]public AudioClip zone_drawing;
    [HideInInspector]public AudioClip zone_drawing_start;
    
    /// <summary>
    /// A new array is built on every call, and SoundManager calls this once in Awake and caches the
    /// result.
    /// </summary>
    public override AudioClip[] GetSources() 
    {
        // Inserting or reordering an entry here moves the index of every clip after it, and the
        // enum casts depend on those indices.
        return new AudioClip[]
        {
            interface_5prct,
            interface_barfill,
            interface_buy_stuff,
            interface_closemenu,
            interface_coinsindapocket,
            interface_countingmoney,
            interface_endgame,
            interface_openmenu,
            interface_returnmenu,
            interface_selectskin,
            interface_startgame,
            player_cutline,
            player_die,
            player_killother01,
            player_killother02,
            player_killother03,
            player_pickup01,
            player_pickup02,
            player_pickup03,
            player_start,
            player_swipe01,
            player_swipe02,
            player_swipe03,
            player_swipe04,
            player_swipe05,
            player_swipe06,
            zone_completed_1andless,
            zone_completed_1to5,
            zone_completed_5andmore,
            zone_drawing,
            zone_drawing_start,
        };
    }
}

/// <summary>
/// Lets callers write SoundManager.Instance.Play(PaperSoundsEnum.x) instead of passing a raw index.
/// </summary>
public static class PaperSoundsSoundManagerExtension
{
    /// <summary>
    /// A null parameters argument makes SoundManager use its shared default settings.
    /// </summary>
    public static void Play(this SoundManager _this, PaperSoundsEnum sound, SoundManager.Parameters parameters = null)
    {
        _this.Play((int)sound, parameters);
    }
    
    /// <summary>
    /// With fade true, every source playing this clip fades out over SoundManager's 0.2 second
    /// duration before stopping.
    /// </summary>
    public static void Stop(this SoundManager _this, PaperSoundsEnum sound, bool fade = false)
    {
        _this.Stop((int)sound, fade);
    }
}
