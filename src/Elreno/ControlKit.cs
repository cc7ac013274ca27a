/*
 * Turns single-finger touch input and the Escape key into Actions values and broadcasts them
 * through the OnSwipe delegate. Awake publishes the instance in the static current field, which
 * subscribers such as the chapter screen use to attach handlers. For each touch, Began records the
 * start point and time, and Moved can fire at most one swipe. Ended reports a tap only if no swipe
 * fired and the touch did not start over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Elreno {
    public class ControlKit : MonoBehaviour {
        public static ControlKit current;
        private float _tapStartTime = -1;

        /// <summary>
        /// Time of the last single tap, or -1 when the next tap must not pair into a double tap.
        /// </summary>
        private float _LastTapTime = -1;
        public float DoubleTapDelay = 0.3f;

        public delegate void MultiDelegate(Actions action);
        public MultiDelegate OnSwipe;

        private bool _canelSwipe = false;
        private bool _cancelTap = false;

        private Vector2 _swipeStartPosition = Vector2.zero;
        private float MinimumSwipeDistance = 30f;
        private float MinimumVelocity = 200f;
        public Vector2 TouchPosition = Vector2.zero;

        void Awake() {
            current = this;

            // Scales the swipe threshold to the screen; a screen 1080 pixels wide gives 43.2
            // pixels.
            MinimumSwipeDistance = Screen.width / 25f;
        }

        void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                _OnSwipeEvent(Actions.Escape);
            }

            // Touches with two or more fingers are ignored entirely.
            if (Input.touches.Length == 1) {
                Touch _firstTouch = Input.touches[0];
                
                if (_firstTouch.phase == TouchPhase.Began) {
                    // A touch that starts on a UI element can still swipe but is never reported as
                    // a tap. Each touch starts clear, as one that was cancelled never ended here.
                    _cancelTap = false;
                    if (EventSystem.current.IsPointerOverGameObject(_firstTouch.fingerId)) {
                        _cancelTap = true;
                    }
                    _swipeStartPosition = _firstTouch.position;
                    _canelSwipe = false;
                    _tapStartTime = Time.time;
                    TouchPosition = _firstTouch.position;

                    _OnSwipeEvent(Actions.Touch);
                }

                if (_firstTouch.phase == TouchPhase.Moved && !_canelSwipe) {
                    ///////////////////////////////
                    // SWIPE-DETECTION
                    ///////////////////////////////

                    Vector2 _touchPosition = _firstTouch.position;
                    Vector2 _currentSwipe = _touchPosition - _swipeStartPosition;
                    float _timeTaken = Time.time - _tapStartTime;

                    // CALCULATE SWIPE VELOCITY.
                    float _velocity = _currentSwipe.magnitude / _timeTaken;

                    // SWIPE DETECTED
                    if (_velocity > MinimumVelocity && _currentSwipe.magnitude > MinimumSwipeDistance) {
                        _currentSwipe.Normalize();

                        // SWIPE RIGHT or LEFT
                        if (Mathf.Abs(_currentSwipe.x) > Mathf.Abs(_currentSwipe.y)) {
                            if (_currentSwipe.x > 0) {
                                _OnSwipeEvent(Actions.Right);
                            } else {
                                _OnSwipeEvent(Actions.Left);
                            }
                        }
                        // SWIPE UP or DOWN
                        else {
                            if (_currentSwipe.y > 0) {
                                _OnSwipeEvent(Actions.Up);
                            } else {
                                _OnSwipeEvent(Actions.Down);
                            }
                        }

                        // Clearing the last tap time keeps a tap right after a swipe from counting
                        // as a double tap; _canelSwipe stops any further swipe for this touch.
                        _LastTapTime = -1f;
                        _canelSwipe = true;
                    }
                }

                if (_firstTouch.phase == TouchPhase.Ended) {
                    //////////////////////////
                    // TAP DETECTION
                    //////////////////////////
                    if (!_canelSwipe && !_cancelTap) {
                        // A tap within DoubleTapDelay of the previous one fires DoubleTap, after
                        // that first tap already fired Tap. The timer then resets, so a third tap
                        // starts a new pair.
                        if (_LastTapTime > Time.time - DoubleTapDelay) {
                            _OnSwipeEvent(Actions.DoubleTap);
                            _LastTapTime = -1;
                        } else {
                            _LastTapTime = Time.time;
                            _OnSwipeEvent(Actions.Tap);
                        }
                    }

                    _cancelTap = false;
                }
            }
        }

        void _OnSwipeEvent(Actions _action) {
            // The delegate is null until something subscribes.
            if (OnSwipe != null) {
                OnSwipe(_action);
            }
        }
    }
}
