/*
 * Animates the daily-spin icon while a free spin is available: the wheel turns at 180 degrees per
 * second and the flipper swings back and forth at 400 degrees per second, reversing at fixed
 * rotation limits. When no spin is ready, the flipper snaps back to zero rotation.
 */
using UnityEngine;

public class DailySpinIcon : MonoBehaviour
{
    #region Members
    public GameObject Flipper;
    public GameObject SpinWheel;
    private bool flipperDirection = false;
    #endregion

    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (SessionManager.current.IsFreeSpinReady())
        {
            SpinWheel.transform.Rotate(new Vector3(0, 0, 180 * Time.deltaTime));

            if (flipperDirection)
            {
                Flipper.transform.Rotate(new Vector3(0, 0, -400 * Time.deltaTime));
                // Compares the z component of the rotation quaternion, not an angle in degrees.
                if(Flipper.transform.localRotation.z < -0.42)
                {
                    flipperDirection = false;
                }                    
            }
            else
            {
                Flipper.transform.Rotate(new Vector3(0, 0, 400 * Time.deltaTime));
                if (Flipper.transform.localRotation.z > 0 )
                {
                    flipperDirection = true;
                }   
            }
         

        }
        else
        {
            Flipper.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
        }
    }
}
