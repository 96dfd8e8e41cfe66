/*
 * Two display themes, Day and Night, backed by the integers 0 and 1.
 */
using UnityEngine;

public enum Themes{Day=0,Night=1}
