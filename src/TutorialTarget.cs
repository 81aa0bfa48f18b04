/*
 * Uses BaseTank unchanged; having no FixedUpdate of its own, it never moves.
 */
using UnityEngine;

public class TutorialTarget : BaseTank {
	
}
