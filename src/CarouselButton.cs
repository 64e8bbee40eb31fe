/*
 * Turns a tap on one carousel button into a mode change and a short spin of the shared carousel.
 * Taps are ignored while the carousel's countdown runs. Otherwise the coroutine first calls
 * ChangeMode with this button's mode. If the carousel rests within 5 degrees of the left or right
 * neighbour angle, it then turns the carousel 60 degrees the matching way. It always ends by
 * snapping to _buttonDegree.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class CarouselButton : MonoBehaviour
{
	public Camera _camera;
	public CarouselController _carouselController;
	public int _leftButtonDegree;
	public int _buttonDegree;
	public int _rightButtonDegree;
	public MagicPianoGameController.MagicPianoMode _mode;
	private Vector3 _clickPosition;

	private void OnClick()
	{
		if(!_carouselController.CountDownOnGoing)
		{
			StartCoroutine(CarouselButtonClickedAnimation());
		}
	}

	private IEnumerator CarouselButtonClickedAnimation()
	{
		_carouselController.ChangeMode(_mode);
		float currentTime = 0;

		float initZRotation = _carouselController.transform.eulerAngles.z;

		Vector3 rotation = new Vector3(_carouselController.transform.eulerAngles.x, _carouselController.transform.eulerAngles.y, _carouselController.transform.eulerAngles.z);

		int zRound = Mathf.RoundToInt(_carouselController.transform.eulerAngles.z);

		if(zRound == 360)
			zRound = 0;

		// A neighbour angle of 0 also matches readings just below 360. Example: with
		// _leftButtonDegree at 60 and z at 62, the rounded 62 lies between 55 and 65, so this
		// branch runs.
		if(_leftButtonDegree == zRound || (_leftButtonDegree == 0 && (zRound>355 && zRound <= 360 || zRound > 0 && zRound < 5)) || (_leftButtonDegree != 0 && zRound < _leftButtonDegree + 5 && zRound > _leftButtonDegree - 5))
		{
			// The test uses the local vector, which is never read back from the transform, so
			// crossing 0 or 360 does not end the loop early.
			while(initZRotation - rotation.z < 60)
			{
				_carouselController.transform.eulerAngles = rotation;

				currentTime += Time.deltaTime;
				rotation.z -= 5 * _carouselController._carouselAnimationSpeedCurve.Evaluate(currentTime);
				
				yield return null;
			}
		}
		else if(_rightButtonDegree == zRound || (_rightButtonDegree == 0 && (zRound>355 && zRound <= 360 || zRound > 0 && zRound < 5)) || (_rightButtonDegree != 0 && zRound < _rightButtonDegree + 5 && zRound > _rightButtonDegree - 5))
		{
			while(rotation.z - initZRotation < 60)
			{
				_carouselController.transform.eulerAngles = rotation;
				
				currentTime += Time.deltaTime;
				rotation.z += 5 * _carouselController._carouselAnimationSpeedCurve.Evaluate(currentTime);
				
				yield return null;
			}
		}

		rotation.z = _buttonDegree;
		_carouselController.transform.eulerAngles = rotation;
	
	}

}
