// Stand-in for SRDebugger: the property-changed delegate that the game's SROptions raises.
/// <summary>Tells that an SROptions property changed.</summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
