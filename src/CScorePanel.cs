/*
 * A CText subclass with no members of its own, so it behaves as CText.
 */
using UnityEngine;

public class CScorePanel : CText {

}
