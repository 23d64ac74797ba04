[System.Serializable]
public class TrackGroup {
	public TrackSequence[] tracks;
	/// <summary>
	/// How many tracks are planned before the group ends.
	/// </summary>
	public int duration;
	public bool endWithSpell;
	public bool endWithDoor;
}
