using UnityEngine;

public class AIPlayer : Player {
}
