/*
 * Serializable UnityEvent carrying a GameObject, so Inspector-wired listeners receive it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class GameObjectEvent : UnityEvent<GameObject> {}
