// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace MiniScript.UnityWorkarounds {
public class ScrollRectFixed : UnityEngine.UI.ScrollRect {
}
}
