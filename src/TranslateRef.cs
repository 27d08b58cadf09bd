/*
 * A marker component with no members that requires a Text on its object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TranslateRef : MonoBehaviour {

}
