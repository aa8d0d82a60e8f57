/*
 * Adds no members; it behaves exactly as ActionBasic.
 */
using UnityEngine;

class ManualLocalScalePulse : ActionBasic {

}
