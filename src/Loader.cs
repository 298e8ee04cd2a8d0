/*
 * Instantiates the gameManager prefab on Awake only while GameManager.instance is null, avoiding a
 * second manager.
 */
using DigitalRuby.SoundManagerNamespace;
using UnityEngine;

public class Loader : MonoBehaviour {

	public GameObject gameManager;
	public GameObject soundManager;

	void Awake (){
		if (GameManager.instance == null){
			Instantiate (gameManager);
		}
	}
}
