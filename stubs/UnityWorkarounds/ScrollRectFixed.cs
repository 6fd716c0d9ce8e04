// Stand-in for the workaround ScrollRect subclass: the engine's ScrollRect as it is.
namespace MiniScript.UnityWorkarounds {
public class ScrollRectFixed : UnityEngine.UI.ScrollRect { }
}
