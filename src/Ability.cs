public class Ability { public enum AbilityType { None } public Ability(bool used, AbilityType type) { } }
