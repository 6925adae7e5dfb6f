/*
 * Drives a joke search box on an in-game desktop. OnEnable writes the device name into a label.
 * EvaluateString reads the input field, upper-cases it and matches the result exactly against
 * fixed phrases, each group sharing one canned reply. Anything unmatched keeps a fallback reply,
 * except input that exactly equals the player's persona name from the steam manager.
 */
using UnityEngine;
using UnityEngine.UI;


public class SearchFieldScript : MonoBehaviour
{
	public Text m_displayText;
	public InputField m_inputfield;
	public Text m_computerName;
	
	private void OnEnable()
	{
		// Refreshed every time the object is enabled, not just once.
		m_computerName.text = SystemInfo.deviceName;		
	}
	
	public void EvaluateString()
	{
		string inputString = m_inputfield.text;
		
		// Set before the switch so any unmatched input, including the default branch's non-persona
		// case, shows this reply.
		m_displayText.text = "Sorry, didn't understand that.";
		
		// Upper-casing makes matching case-insensitive, but whitespace is not trimmed. "look"
		// matches LOOK while "look " or " look" falls through to the fallback.
		string caseDemarcated = inputString.ToUpper();
		
		switch(caseDemarcated)
		{
			// Reached only for a truly empty field, since a lone space upper-cases to " " and hits
			// the default.
			case "":
			{
				m_displayText.text = "If you don't say anything, I can't help you.";
				break;
			}
			case "ANYTHING":
			case "THAT":
			{
				// The persona name is fetched at the moment of the reply, not cached.
				m_displayText.text = "Ha Ha! Very funny, " + GlobalManagers.GetInstance().m_steamManager.GetPersonaName();
				break;
			}
			case "?":
			case "QUESTION":
			{
				m_displayText.text = "What is your answer?";
				break;
			}
			case "SEARCH":
			{
				m_displayText.text = "Yes...that is what this is for...AND??";
				break;
			}
			// Several entries have separate replies for one-word and two-word forms, so only the
			// exact spacing listed matches.
			case "PETER":
			{
				m_displayText.text = "Halvorsen";
				break;
			}
			case "PETER HALVORSEN":
			{
				m_displayText.text = "Art. Design. Code. -\"Quote from Peter goes here\"";
				break;
			}
			case "DANA":
			case "DANA WHITLOCK":
			{
				m_displayText.text = "Called us \"crazypants\". Was entirely correct.";
				break;
			}
			case "OWEN":
			{
				m_displayText.text = "Brackett";
				break;
			}
			case "OWEN BRACKETT":
			{
				m_displayText.text = "Design Direction. Story. Words. -\"No Time To Explain\"";
				break;
			}
			case "VICTOR":
			{
				m_displayText.text = "Lund";
				break;
			}
			case "VICTOR LUND":
			{
				m_displayText.text = "Logic Plumber. \"Time is a liquid.\"";
				break;
			}
			case "RUTH":
			case "RUTH ELLIS":
			{
				m_displayText.text = "This would not have been possible without you, Mom.";
				break;
			}
			case "NORA":
			case "NORA LUND":
			{
				m_displayText.text = "You have and always will be my secret weapon, Love. Thank you for your trust and support. I sure loved having that roof over my head while we were making this.";
				break;
			}
			case "ELLIS REID LUND":
			case "ELLIS LUND":
			case "ELLIS":
			{
				m_displayText.text = "You were born into this Magic Circle, son";
				break;
			}
			case "REX":
			case "REXFORD":
			case "REXFORD ELLIS":
			{
				m_displayText.text = "You will never be replaced. Thank you for the lessons in love.";
				break;
			}
			case "INES VARGA":
			case "INES":
			case "HONEYBEE":
			{
				m_displayText.text = "My love, without you, there is nothing.";
				break;
			}
			case "OTIS":
			case "OTIE":
			case "OTIS HALVORSEN":
			{
				m_displayText.text = "Fat Head.";
				break;
			}
			// Text-adventure movement words all share one refusal.
			case "N":
			case "S":
			case "E":
			case "W":
			case "ENTER":
			case "UP":
			case "DOWN":
			case "LEFT":
			case "RIGHT":
			{
				m_displayText.text = "You cannot go that way.";
				break;
			}
			case "THEMAGICCIRCLE":
			case "THE MAGIC CIRCLE":
			{
				m_displayText.text = "What more could you want to know?";
				break;
			}
			case "0451":
			{
				m_displayText.text = "Code Accepted: Uber-Nerd Status Granted.";
				break;
			}
			case "QUIT":
			case "EXIT":
			{
				m_displayText.text = "There are easier ways to do that.";
				break;
			}
			case "ISH":
			case "ISH GILDER":
			case "STARFATHER":
			case "BOSS":
			{
				m_displayText.text = "Guess that's you now, huh?";
				break;
			}
			// Text-adventure verbs get replies as if the desktop were a room.
			case "LOOK":
			case "X":
			case "EXAMINE":
			{
				m_displayText.text = "You see a computer desktop.";
				break;
			}
			case "GET":
			case "TAKE ALL":
			case "TAKE":
			{
				m_displayText.text = "The icons slip through your fingers.";
				break;
			}
			case "MAZE":
			case "MAZE EVELYN":
			{
				m_displayText.text = "Well, maybe you'll have a better working relationship than Ish did.";
				break;
			}
			case "CODA":
			case "CODA SOLIZ":
			{
				m_displayText.text = "Poor Coda....what else can I say?";
				break;
			}
			case "PLAYER":
			{
				m_displayText.text = "No going back now, you've seen too much";
				break;
			}
			case "GAME":
			case "REAL GAME":
			case "REALGAME":
			{
				m_displayText.text = "I'm not falling for that one, different strokes for different folks.";
				break;
			}
			case "INVENTORY":
			case "I":
			{
				m_displayText.text = "You are carrying...wait, you tell me, how would I know?";
				break;
			}
			case "OPEN":
			case "CLOSE":
			{
				m_displayText.text = "That cannot be opened or closed.";
				break;
			}
			case "JUMP":
			{
				m_displayText.text = "Yes, let's!";
				break;
			}
			case "FLY":
			{
				m_displayText.text = "So, you have those dreams too :(.";
				break;
			}
			case "DIE":
			{
				m_displayText.text = "If you wait long enough, sure, it'll happen.";
				break;
			}
			case "FUCK":
			case "SHIT":
			case "MOTHERFUCKER":
			case "CUNT":
			case "SHITHEAD":
			{
				m_displayText.text = "Oh my, I'm blushing. You are a dirty one.";
				break;
			}
			case "ASS":
			case "ASSHOLE":
			case "BUTT":
			case "BUTTHOLE":
			case "BITCH":
			{
				m_displayText.text = "Fairly tame, I think you can say that on TV.";
				break;
			}
			case "BIOSHOCK":
			case "BIOSHOCK 2":
			case "BIOSHOCK TWO":
			case "BIOSHOCK INFINITE":
			case "DISHONORED":
			{
				m_displayText.text = "Great games!";
				break;
			}
			default:
			{
				// Compares the original, un-upper-cased input, so the persona name must match in
				// exact case. A name that upper-cases to a listed phrase never gets here: typing
				// "Player" hits the PLAYER case instead.
				if( inputString == GlobalManagers.GetInstance().m_steamManager.GetPersonaName() )
				{
					m_displayText.text = "This message was made just for you, " + inputString + ". We have been watching you for a very long time.";
				}
				break;
			}
		}
	}
}
