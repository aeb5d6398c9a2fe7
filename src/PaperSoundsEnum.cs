/// <summary>
/// One name per clip, in the order of PaperSounds.GetSources: the value is the clip's index.
/// </summary>
public enum PaperSoundsEnum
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
    zone_drawing_start
}
