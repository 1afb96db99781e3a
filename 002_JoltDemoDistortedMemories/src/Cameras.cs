namespace Jolt.Demo.DistortedMemories
{
	//	ID		Description
	//	-------	-------------------
	//	00		None
	//	10		Silent
	//	20		Intro
	//	30		RingTunnel
	//	40		Hexagons
	//	50		BlinkTunnel
	//	60		CubeGrid
	//	70		CubeField
	//	80		ShadeCluster
	//	90		EndPart

	public enum Cameras
	{
		/// <summary>
		/// Values are spaced by ten, matching the ID table above; keep that table in step when
		/// adding a part.
		/// </summary>
		None			= 0,
		Silent			= 10,
		Intro			= 20,
		RingTunnel		= 30,
		Hexagons		= 40,
		BlinkTunnel		= 50,
		CubeGrid		= 60,
		CubeField		= 70,
		ShadeCluster	= 80,
		EndPart			= 90,
	};
}
