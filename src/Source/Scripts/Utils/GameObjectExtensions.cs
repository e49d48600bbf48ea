using System;
using System.Collections.Generic;
using UnityEngine;

//Class for holding GameObject extension methods.
public static class GameObjectExtensions
{
	public static void RemoveAllChildren (this GameObject source)
	{
		// Destroy is deferred to the end of the frame, so the children are still present and the
		// loop is not disturbed.
		foreach(Transform child in source.transform) {
			UnityEngine.Object.Destroy (child.gameObject);
		}
	}

	public static void SetLayerRecursively (this GameObject source, int layer)
	{
		// Depth-first; sets the source itself as well as every descendant.
		source.layer = layer;
		foreach(Transform child in source.transform) {
			child.gameObject.SetLayerRecursively(layer);
		}

	}

	public static T GetComponentInChildren<T>(this GameObject source, bool includeInactive) where T: Component
	{
		T componentInChildren = null;
		
		// With includeInactive, returns the first match among all components, inactive ones
		// included, and may be on the source itself. Returns null when none exists.
		if (includeInactive == false) {
			componentInChildren = source.GetComponentInChildren<T>();
		}
		
		else {
			T[] components = source.GetComponentsInChildren<T>(true);
			
			if (components.Length > 0) {
				componentInChildren = components[0];
			}
		}
		
		return componentInChildren;
	}

	public static T GetParentComponent<T>(this GameObject source) where T : Component
	{
		// Starts at the parent, so a T on the source itself is never returned. Returns null if no
		// ancestor has one.
		Transform parentTransform = source.transform.parent;
		
		while (parentTransform != null && parentTransform.GetComponent<T>() == null)
			parentTransform = parentTransform.parent;
		
		return parentTransform != null ? parentTransform.GetComponent<T> () : null;
	}

	//Returns any children of the calling GameObject that has a given tag.
	public static List<T> GetChildrenWithTag<T>(this GameObject source, string tag) where T : Component
	{
		// A tagged child is not searched further, so tagged objects inside it are missed. A tagged
		// child without T adds a null entry.
		var children = new List<T>();
		
		foreach(Transform child in source.transform) {
			if(child.CompareTag(tag)) {
				children.Add(child.GetComponent<T>());
			}
			else {
				children.AddRange(child.gameObject.GetChildrenWithTag<T>(tag));
			}	
		}
		
		return children;
	}
	
	//Returns the first child of the calling GameObject that has a given tag. Returns null if not found.
	public static T GetChildWithTag<T>(this GameObject source, string tag) where T : Component
	{
		// Depth-first in hierarchy order. A tagged child lacking T yields null, and the search
		// goes on to its next sibling without entering it.
		T child = null;
		
		foreach(Transform childTransform in source.transform) {
			if(childTransform.CompareTag(tag)) {
				child = childTransform.GetComponent<T>();
			}
			else {
				child = childTransform.gameObject.GetChildWithTag<T>(tag);
			}
			
			if(child != null) {
				break;
			}
		}
		
		return child;
	}
	
	//Returns any children of the calling GameObject that has a given tag.
	public static List<GameObject> GetChildrenWithTag(this GameObject source, string tag)
	{
		// As in the generic version, descendants of a tagged child are not searched.
		var children = new List<GameObject>();
		
		foreach(Transform child in source.transform) {
			if(child.CompareTag(tag)) {
				children.Add(child.gameObject);
			}
			else {
				children.AddRange(child.gameObject.GetChildrenWithTag(tag));
			}	
		}
		
		return children;
	}
	
	//Returns the first child of the calling GameObject that has a given tag. Returns null if not found.
	public static GameObject GetChildWithTag(this GameObject source, string tag)
	{
		GameObject child = null;
		
		foreach(Transform childTransform in source.transform) {
			if(childTransform.CompareTag(tag)) {
				child = childTransform.gameObject;
			}
			else {
				child = childTransform.gameObject.GetChildWithTag(tag);
			}
			
			if(child != null) {
				break;
			}
		}
		
		return child;
	}
}
