/*
 * Central names for tags, layers and an input button, so scripts compare against these instead of
 * literals. Layer resolves each layer name to its index once, when that class is first used.
 */
using UnityEngine;

public static class Const {

	/// <summary>
	/// These values must match the project's tags exactly, because they feed tag lookups such as
	/// FindGameObjectWithTag.
	/// </summary>
	public static class Tag {
		public static string CreatureManager = "CreatureManager";
		public static string Player = "Player";
		public static string PlayerFriend = "PlayerFriend";
		public static string NPC = "NPC";
		public static	string MainCamera = "MainCamera";
		public static string GameController = "GameController";
		public static string Ground = "Ground";
		public static string GlobSpawner = "GlobSpawner";
		public static string MusicManager = "MusicManager";
		public static string SceneInfo = "SceneInfo";
		public static string Tile = "Tile";
		public static string Obst = "Obst";
		public static string Prop = "Prop";
	}

	public static class LayerName {
		public static string Ground = "Ground";
		public static string Tile = "Tile";
		public static string Border = "Border";
		public static string Player = "Player";
		public static string WaterNPC = "WaterNPC";
		public static string NPC = "NPC";
		public static string PlayerFriend = "PlayerFriend";
		public static string Prop = "Prop";
		public static string Water = "Water";
		public static string Offscreen = "Offscreen";
		public static string DroneNPC = "DroneNPC";
	}

	/// <summary>
	/// LayerMask.NameToLayer returns -1 for a name the project does not define, so a missing layer
	/// shows up here as -1 rather than as an error.
	/// </summary>
	public static class Layer {
		public static int Ground = LayerMask.NameToLayer (LayerName.Ground);
		public static int Tile = LayerMask.NameToLayer (LayerName.Tile);
		public static int Border = LayerMask.NameToLayer (LayerName.Border);
		public static int Player = LayerMask.NameToLayer (LayerName.Player);
		public static int NPC = LayerMask.NameToLayer (LayerName.NPC);
		public static int WaterNPC = LayerMask.NameToLayer (LayerName.WaterNPC);
		public static int PlayerFriend = LayerMask.NameToLayer (LayerName.PlayerFriend);
		public static int Prop = LayerMask.NameToLayer (LayerName.Prop);
		public static int Water = LayerMask.NameToLayer (LayerName.Water);
		/// <summary>
		/// CarryableObject moves an object onto this layer while it is carried and its collider is
		/// off.
		/// </summary>
		public static int Offscreen = LayerMask.NameToLayer (LayerName.Offscreen);
		public static int DroneNPC = LayerMask.NameToLayer (LayerName.DroneNPC);
	}

	/// <summary>
	/// Button name passed to Input; it must match an entry in the input settings.
	/// </summary>
	public static class Input {
		public static string Interact = "Interact";
	}


}
