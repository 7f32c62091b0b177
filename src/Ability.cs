/// <summary>
/// One ability slot: what it does and whether its key is held (the blowtorch) or pressed.
/// </summary>
public class Ability {
	public enum AbilityType { None, Boost, Frag, Molotov, Smoke, RiotShield, Bat, Blowtorch }

	public bool holdButton;
	public AbilityType type;

	public Ability(bool _holdButton, AbilityType _type) {
		holdButton = _holdButton;
		type = _type;
	}
}
