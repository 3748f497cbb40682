/*
 * Implements a hand-built multicast callback for resource loading events as a singly linked list
 * of handlers. Each handler wraps an RsDelegate bound either to a static method (a type plus a
 * method name) or to an instance method (a target plus a method name). Chains grow by appending at
 * the tail. Equals decides duplicates by binding and method name rather than by delegate identity.
 * A handler can also wrap a given delegate, and + appends a chain as CombineInstances does.
 * DynamicInvoke calls every node from the receiver to the end, in order.
 */
using System;

public class RsResourceEventHandler
{
	public delegate void RsDelegate( string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject );
	
	protected string				mMethodName	= "";
	protected RsDelegate			mDelegate;
	protected RsResourceEventHandler mNext;
	/// <summary>
	/// Exactly one of mStaticType and mTarget is set, depending on which constructor is used, and
	/// Equals and Find compare only on the one present.
	/// </summary>
	protected System.Type			mStaticType;
	protected object				mTarget;
	
	public RsResourceEventHandler(System.Type inType, string inMethod)
	{
		mStaticType	= inType;
		mMethodName	= inMethod;
		// CreateDelegate throws an ArgumentException when no static method of that name matches
		// the RsDelegate signature.
		mDelegate	= (RsDelegate)System.Delegate.CreateDelegate(typeof(RsDelegate), inType, inMethod);
	}
	
	public RsResourceEventHandler(object inTarget, string inMethod)
	{
		mTarget		= inTarget;
		mMethodName	= inMethod;
		mDelegate	= (RsDelegate)System.Delegate.CreateDelegate(typeof(RsDelegate), inTarget, inMethod);
	}
	
	public RsResourceEventHandler(RsDelegate inDelegate)
	{
		mTarget		= inDelegate.Target;
		mStaticType	= (mTarget == null) ? inDelegate.Method.DeclaringType : null;
		mMethodName	= inDelegate.Method.Name;
		mDelegate	= inDelegate;
	}
	
	public static RsResourceEventHandler operator +(RsResourceEventHandler inFirst, RsResourceEventHandler inSecond)
	{
		return CombineInstances(inFirst, inSecond);
	}
	
	/// Combine two chains.
	
	public static RsResourceEventHandler CombineInstances(RsResourceEventHandler inFirst, RsResourceEventHandler inSecond)
	{
		// If either chain is null the other is returned unchanged; otherwise the first chain is
		// extended in place and returned.
		if (inFirst == null) return inSecond;
		if (inSecond == null) return inFirst;
		RsResourceEventHandler a = inFirst;
		// Walks to the tail so that new nodes come after the existing ones.
		for (; a.mNext != null; a = a.mNext){}
		for (RsResourceEventHandler b = inSecond, next; b != null; b = next)
		{
			next = b.mNext;
			if (!inFirst.Contains(b))
			{
				a.mNext = b;
				a = a.mNext;
				a.mNext = null;
			}
		}
		return inFirst;
	}
	
	/// Add a new delegate instance to this callback -- legacy support.
	
	public bool AddInstance(RsResourceEventHandler inOther) { return AddInstance(inOther, false); }

	/// Add a new delegate instance to this callback.
	
	public bool AddInstance(RsResourceEventHandler inOther, bool inAllowDuplicates)
	{
		for (RsResourceEventHandler node = this; node != null; node = node.mNext)
		{
			// Every node up to the tail is checked for a duplicate, and a false return means
			// nothing was linked; the appended handler also brings along any nodes already chained
			// after it.
			if (!inAllowDuplicates && node.Equals(inOther)) return false;
			if (object.ReferenceEquals(node, inOther)) return false;
			
			if (node.mNext == null)
			{
				node.mNext = inOther;
				break;
			}
		}
		return true;
	}
	
	/// Does the specified callback belong to the current multicast handler?
	///
	/// You can use this function if you want to prevent the same entity from registering the same
	/// callback twice. All you have to do is check whether the callback already can be found within
	/// the current multicast, and if it's not there -- only then do you add it.
	
	public bool Contains(RsResourceEventHandler inOther)
	{
		for (RsResourceEventHandler node = this; node != null; node = node.mNext)
		{
			if (node.Equals(inOther)) return true;
		}
		return false;
	}
	
	public RsResourceEventHandler Find(System.Type inType, string inMethod)
	{
		for (RsResourceEventHandler node = this; node != null; node = node.mNext)
		{
			// Only static-bound nodes can match here, so a handler built with a target is never
			// found by type.
			if (node.mStaticType != null &&
			    node.mStaticType.Equals(inType) &&
			    node.mMethodName.Equals(inMethod))
			{
				return node;
			}
		}
		return null;
	}
	
	public RsResourceEventHandler Find(object inTarget, string inMethod)
	{
		for (RsResourceEventHandler node = this; node != null; node = node.mNext)
		{
			if (node.mTarget != null &&
			    node.mTarget.Equals(inTarget) &&
			    node.mMethodName.Equals(inMethod))
			{
				return node;
			}
		}
		return null;
	}
	
	/// Invoke the delegate chain.
	
	public void DynamicInvoke
	(
		string					inURL,
		RsResourceLoadEvent		inEvent,
		float					inProgress,
		object					inObject
	)
	{
		// Nodes run in list order, and an exception thrown by one delegate propagates and stops
		// the later ones.
		for (RsResourceEventHandler node = this; node != null; node = node.mNext)
		{
			if ( node.mDelegate != null ) 
			{
				node.mDelegate(inURL, inEvent, inProgress, inObject);
			}
		}
	}
	
	public override bool Equals(object inObject)
	{
		RsResourceEventHandler del = (RsResourceEventHandler)inObject;
		
		if (del != null)
		{
			// A static-bound handler never equals an instance-bound one, and handlers with equal
			// targets but different method names are not equal.
			if ((mStaticType != null) && (del.mStaticType != null))
			{
				if (mStaticType.Equals(del.mStaticType) &&
				    (mMethodName == del.mMethodName))
				{
					return true;
				}
			}
			else if ((mTarget != null) && (del.mTarget != null))
			{
				if (mTarget.Equals(del.mTarget) &&
				    (mMethodName == del.mMethodName))
				{
					return true;
				}
			}
		}
		return false;
	}
}
