/*
 * Delegate that takes a GameObject and returns a list of Unity objects; Object here resolves to
 * UnityEngine.Object.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate List<Object> AdditionalMemObjectExtractor(GameObject go);
