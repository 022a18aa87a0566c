/*
 * Provides public methods that switch the travel map track or the music category and immediately
 * play the matching travel-map, travel-node or combat track through MusicManager. The chosen
 * category is stored in musicType and shared by node and combat playback, so PlayNode and
 * PlayCombat replay whichever category was set last. Before any setter runs, that is the enum's
 * zero value.
 */
using UnityEngine;
using MusicType = NowhereProphet.Config.MusicType;

public class MusicCheats : MonoBehaviour {

	private int currentMap = 0;
	
	/// <summary>
	/// Config is updated first so that GetTravelMapMusicName resolves the track for the new map
	/// index.
	/// </summary>
	public void SetCurrentMap(int value)
    {
		currentMap = value;
		NowhereProphet.Config.SetBaseTravelMusicTrack(currentMap);
		MusicManager.PlayMusic(NowhereProphet.Config.GetTravelMapMusicName());
    }

	public void PlayMap()
    {
		MusicManager.PlayMusic(NowhereProphet.Config.GetTravelMapMusicName());
    }

	private MusicType musicType;

	public void SetPrimitive()
    {
		SetMusicType(MusicType.PRIMITIVE);
    }
	public void SetCivilized()
	{
		SetMusicType(MusicType.CIVILIZED);
	}
	public void SetSpiritual()
	{
		SetMusicType(MusicType.SPIRITUAL);
	}
	public void SetTechnology()
	{
		SetMusicType(MusicType.TECHNICAL);
	}

	/// <summary>
	/// Shares the musicType field with SetMusicTypeCombat; the two differ only in which track they
	/// play afterwards.
	/// </summary>
	private void SetMusicType(MusicType musicType)
    {
		this.musicType = musicType;
		PlayNode();
    }

	public void PlayNode()
    {
		MusicManager.PlayMusic(NowhereProphet.Config.GetTravelNodeMusicName(this.musicType));
    }

	public void SetCombatPrimitive()
	{
		SetMusicTypeCombat(MusicType.PRIMITIVE);
	}
	public void SetCombatCivilized()
	{
		SetMusicTypeCombat(MusicType.CIVILIZED);
	}
	public void SetCombatSpiritual()
	{
		SetMusicTypeCombat(MusicType.SPIRITUAL);
	}
	public void SetCombatTechnology()
	{
		SetMusicTypeCombat(MusicType.TECHNICAL);
	}

	private void SetMusicTypeCombat(MusicType musicType)
    {
		this.musicType = musicType;
		PlayCombat();
	}

	public void PlayCombat()
    {
		MusicManager.PlayMusic(NowhereProphet.Config.GetCombatMusicName(this.musicType));
	}
}
