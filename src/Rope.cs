/*
 * An Actor subclass whose Start and Update are empty, so it adds no behaviour of its own.
 */
using UnityEngine;

public class Rope : Actor
{
	void Start ()
	{
	}

	void Update()
	{

	}
}
