/*
 * Exposes a public array of skinned mesh renderers; Start and Update are empty.
 */
using UnityEngine;

public class DNAElement : MonoBehaviour {
    public SkinnedMeshRenderer[] renders;

	void Start () {
	
	}

    void Update () {
	
	}
}
