/*
 * Shows one floating message at a time, colored by a code: 1 green, 0 red, anything else blue.
 * While shown, the label grows toward scale 2; once past 1.5 it drifts up until y reaches 1.3,
 * then resets and hides. A call made during that animation becomes the single pending message,
 * replacing any earlier one, and shows when the current message ends.
 */
using UnityEngine;

public class Popup : MonoBehaviour 
{
	public MainGameplay main;
	
	public UILabel popup;
	
	string next_msg;
	
	int next_col;
	
	bool isNext = false;
	
	bool go = false;
	
	bool go_up = false;
	
	float target_scale = 2f;
	
	float scale_speed = 0.6f;
	
	public Color green;
	
	public Color red;
	
	public Color blue;
	
	public void Go(string m, int c)
	{
		if(c == 0) // red
		{
			// A red message counts as a mistake even when it is only queued.
			main.tot_mistakes++;
			main.bad_action = true;
		}
		
		if(go == false)
		{
			popup.text = m;
			
			if(c == 1) // green
			{
				popup.color = green;
			}
			else if(c == 0) // red
			{
				popup.color = red;
			}
			else // blue
			{
				popup.color = blue;
			}
			
			popup.gameObject.SetActive(true);
			
			go = true;
		}
		else
		{
			next_msg = m;
		
			next_col = c;
			
			isNext = true;
		}
	}
	
	void LateUpdate()
	{
		// TRANSFORM Y
		if(go == true)
		{
			// Each frame closes a deltaTime × 0.6 share of the gap to target_scale, so growth
			// slows as it nears 2.
			popup.gameObject.transform.localScale = new Vector3(Mathf.Lerp(popup.gameObject.transform.localScale.x, target_scale, Time.deltaTime * scale_speed), Mathf.Lerp(popup.gameObject.transform.localScale.y, target_scale, Time.deltaTime * scale_speed), popup.gameObject.transform.localScale.z);
			
			if(popup.gameObject.transform.localScale.x > target_scale-0.5f)
			{
				go_up = true;
			}
		}
		
		// MUTARE IN SUS
		if(go_up == true)
		{
			// Lerping toward y=2 guarantees that 1.3 is passed; x and z are pinned to 0.
			popup.transform.position = new Vector3(0, Mathf.Lerp(popup.transform.position.y, 2f, Time.deltaTime*1f), 0);
	
			if(popup.transform.position.y >= 1.3f)
			{
				popup.transform.position = new Vector3(0,0,0);
				
				// Scale is reset to 1.2 so the next message grows again from there.
				popup.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 0);
				
				go = false;
				go_up = false;
				popup.gameObject.SetActive(false);
			}
		}
		
		if(isNext == true && go == false)
		{
			isNext = false;
			
			popup.text = next_msg;
			
			if(next_col == 1) // green
			{
				popup.color = green;
			}
			else if(next_col == 0) // red
			{
				popup.color = red;
			}
			else // blue
			{
				popup.color = blue;
			}
			
			popup.gameObject.SetActive(true);
			
			go = true;
		}
	}
	
	
}
