using Miniscript;

/// <summary>
/// A wrapper for wrapping Unity classes in Miniscript values.
/// 
/// The whole point of this class is to assign a Value
/// to a UnityEngine.Object (which otherwise wouldn't).  But casting each time
/// you want back to a UnityEngine object would be quite laborious, so we
/// expose the content as a public field.  That way you can use this class
/// pretty much as if it were the wrapped type.
/// 
/// Arguments to constructor:
/// 	content = the object to wrap.
/// </summary>
public class ValWrapper : Value
{

	public readonly object content;

	/// <summary>
	/// The content is told when a wrapper is created and, through the finalizer, when one is
	/// collected. The removal callback runs on the finalizer thread whenever the GC chooses.
	/// </summary>
	public ValWrapper(object content) {
		this.content = content;
		if (content is ValWrapperNotificationReceiver) {
			((ValWrapperNotificationReceiver)content).WrapperAdded(this);
		}
	}
	
	~ValWrapper() {
		if (content is ValWrapperNotificationReceiver) {
			((ValWrapperNotificationReceiver)content).WrapperRemoved(this);
		}
	}	

	public override string ToString(Miniscript.TAC.Machine vm) {
		// The "UnityEngine." prefix is removed so printed type names stay short.
		return content.ToString().Replace("UnityEngine.", "");
	}

	public override int Hash() {
		return content.GetHashCode();
	}

	public override double Equality(Value rhs) {
		// Wrappers are equal only when they hold the very same object, and Hash matches this by
		// using the content's hash.
		return rhs is ValWrapper && ((ValWrapper)rhs).content == this.content ? 1 : 0;
	}
}
