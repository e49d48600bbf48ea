using UnityEngine;

// A drop of the lottery machine scene (a can or a coffin) that moves into place and is opened.
public interface IMachineDrop
{
	GameObject gameObject { get; }

	bool IsInFinalPosition { get; }

	bool Destroyed { get; }

	event System.Action InFinalPosition;

	void Open();

	void Enable();

	void Disable();
}
