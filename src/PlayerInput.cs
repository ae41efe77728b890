/*
 * Turns the first touch into one move or shoot command per gesture. A drag longer than a
 * DPI-scaled threshold becomes a swipe along its larger axis, and a touch that ends short of it
 * becomes a shot. During play, tutorial locks can cancel the result before it goes to
 * PlayerMovement and PlayerShooting; nothing is sent while rolling back or outside play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class PlayerInput : MonoBehaviour {

	/// <summary>
	/// Swipe distance in pixels at 300 DPI.
	/// </summary>
	private const float TOUCH_SENSITIVITY = 30.0f;

	private PlayerMovement playerMovement;
	private PlayerShooting playerShooting;

	private Vector2 touchStart;
	private bool moved = false;
	private bool touchStarted = false;
	private float touchSensitivity;
    private float dpi = 300f;
    private const float DEFAULT_DPI = 300f;

	void Awake(){
		playerMovement = GetComponent<PlayerMovement> ();
		playerShooting = GetComponent<PlayerShooting> ();
        if (Screen.dpi > 0f)
        {
            dpi = Screen.dpi;
        }
        // Scales the threshold to screen density: 450 DPI gives 450 / 300 * 30 = 45 pixels.
        // Screen.dpi reports 0 when unknown, so 300 is kept and the threshold stays 30.
        touchSensitivity = dpi/ DEFAULT_DPI * TOUCH_SENSITIVITY;
	}

	void Update() {

		int hori = 0;
		int vert = 0;
		bool throwButton = false;
		bool shootButton = false;

		if(playerMovement.rollingBack){
			return;
		}
        
        switch(GameController.instance.gameState){
            
            case GameState.STATE_PLAYING:

            if(Input.touchCount > 0)
            {
                Touch mouse = Input.touches[0];
                // A new touch forgets one that ended without an Ended phase, e.g. cancelled.
                if (mouse.phase == TouchPhase.Began)
                    touchStarted = false;
                // A touch that begins on UI never starts a gesture, so pressing a button doesn't
                // also swipe or shoot.
                if (mouse.phase == TouchPhase.Began && !IsPointerOverUI())
                {
                    touchStart = mouse.position;
                    moved = false;
                    touchStarted = true;
                }
                else if ((mouse.phase == TouchPhase.Moved || mouse.phase == TouchPhase.Ended))
                {
                    if (touchStart.x >= 0 && !moved && touchStarted)
                    {
                        Vector2 touchMove = mouse.position;
                        if ((touchStart - touchMove).magnitude > touchSensitivity)
                        {
                            moved = true;
                            touchStarted = false;
                            float x = touchMove.x - touchStart.x;
                            float y = touchMove.y - touchStart.y;

                            // Marking the start invalid makes the rest of this touch ignored, so
                            // one drag gives only one swipe.
                            touchStart.x = -1;

                            // The larger axis wins: a drag from (0,0) to (40,-25) is a right
                            // swipe.
                            if (Mathf.Abs(x) > Mathf.Abs(y))
                            {
                                hori = (x > 0) ? 1 : -1;
                            }
                            else
                            {
                                vert = (y > 0) ? 1 : -1;
                            }
                        }
                        else if (mouse.phase == TouchPhase.Ended && !moved && touchStarted)
                        {
                            shootButton = true;
                            touchStarted = false;
                        }
                    }
                }
            }

			// Tutorial locks zero out blocked directions and the shot.
			if(TutorialController.instance.upLocked && vert == 1){
				vert = 0;
			}
			if(TutorialController.instance.downLocked && vert == -1){
				vert = 0;
			}

			if(TutorialController.instance.leftLocked && hori == -1){
				hori = 0;
			}
			if(TutorialController.instance.rightLocked && hori == 1){
				hori = 0;
			}
			if(TutorialController.instance.shootLocked && shootButton){
				shootButton = false;
			}
						
            // Input is sent every playing frame, zeros included; throwButton is never set here.
            playerMovement.SetMovementInput (hori, vert, throwButton);
            playerShooting.SetShootingInput (shootButton);
                break;
        }
        
	}

	/// <summary>
	/// Checks every active touch against the event system, not only the first one.
	/// </summary>
	public bool IsPointerOverUI(){
		bool pointerOn = false;

		foreach (Touch touch in Input.touches) {
			if(EventSystem.current.IsPointerOverGameObject(touch.fingerId)){
				pointerOn = true;
				break;
			}
		}

		return pointerOn;
	}
}
