using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewScore : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Only a holder for the value; this script never applies it.
	/// </summary>
	public Vector3 localScale { get; set; }
}
