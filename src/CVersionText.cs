/*
 * Sets its text once in Awake to "v" followed by CGlobalValues.Version.
 */
using UnityEngine;

public class CVersionText : CText {
    public override void Awake() {
        base.Awake();

        SetText( "v" + CGlobalValues.Version );
    }
}
