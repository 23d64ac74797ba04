[System.Serializable]
public class TrackGroup {
	public TrackSequence[] tracks;
	// How many tracks are planned before the group ends.
	public int duration;
	public bool endWithSpell;
	public bool endWithDoor;
}
