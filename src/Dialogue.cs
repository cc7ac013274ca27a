/*
 * Plays short scripted conversations between the player's captain and a map character, using a
 * text line drawn over a matching shadow line as the speech display. ShowIntro picks one coroutine
 * by name. That coroutine spawns the character from Resources on the right and the captain prefab
 * on the left, both parented under this object. It then swaps text and triggers animations on a
 * fixed timer. At the end it destroys this object, and the spawned characters go with it.
 * SkipIntro ends a conversation early the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialogue : MonoBehaviour
{

	/// <summary>
	/// Captain prefab spawned on the left in every conversation; it must carry a Captain component,
	/// which each coroutine calls into.
	/// </summary>
	public GameObject CaptainPrefab;
	public TextMesh Text;
	public TextMesh Shadow;

	/// <summary>
	/// Puts both text meshes on the "UI Alerts" sorting layer, with the text at order 112 so it
	/// draws just above its shadow at 111.
	/// </summary>
	void Awake() {
		Text.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
		Text.GetComponent<Renderer>().sortingOrder = 112;
		Shadow.GetComponent<Renderer>().sortingLayerName = "UI Alerts";
		Shadow.GetComponent<Renderer>().sortingOrder = 111;
	}

    /// <summary>
    /// Writes the same string into the text and its shadow so the two stay matched; passing
    /// string.Empty clears the speech display between lines.
    /// </summary>
    public void SetText(string text)
	{

		Text.text = text;
		this.Shadow.text = text;
	}

    /// <summary>
    /// Starts the coroutine whose case label matches name exactly, including case; a name with no
    /// case starts nothing, so this object stays until SkipIntro or other code destroys it.
    /// </summary>
    public void ShowIntro(string name)
    {
        switch (name)
        {
            case "Crusty": StartCoroutine(PlayCrustyIntro()); break;
            case "Roger": StartCoroutine(PlayRogerIntro()); break;
            case "LittlePete": StartCoroutine(PlayPeteIntro()); break;
            case "RogerGem": StartCoroutine(PlayRogerGemIntro()); break;
		    case "MrWeb": StartCoroutine(PlayMrWebIntro()); break;
		    case "Explorer": StartCoroutine(PlayExplorerIntro()); break;
		    case "ExplorerGateOpen": StartCoroutine(PlayExplorerGateOpen()); break;
		    case "MysteryCaveLava": StartCoroutine(PlayLavaDialogue()); break;
		    case "Skeleton": StartCoroutine(PlaySkeletonDialogue()); break;
		    case "Simon": StartCoroutine(PlaySimonDialogue()); break;
		    case "Wizard": StartCoroutine(PlayWizardDialogue()); break;
        }
    }

	/// <summary>
	/// Destroying this object stops its running coroutine and removes the spawned characters, since
	/// they are parented under it.
	/// </summary>
	public void SkipIntro()
	{
		Destroy(gameObject);
	}


    /// <summary>
    /// Crusty sequence: about 32 seconds of waits in all (3, 4, 8, 9 ... 30.5, 32 as a running
    /// total) before the object destroys itself.
    /// </summary>
    IEnumerator PlayCrustyIntro()
    {
		// Loaded by path from a Resources folder; the "as GameObject" cast gives null if the asset
		// is not a GameObject.
		GameObject crustyObj = Instantiate(Resources.Load("LevelMap/Crusty")) as GameObject;
		// Parenting under this object makes the local position relative to the dialogue and ties
		// the character's lifetime to it.
		crustyObj.transform.parent = transform;
		crustyObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);

		// The captain mirrors the speaker's position on the left at 80% scale; the same three
		// steps open every sequence.
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		// Each sequence takes the speaker's own script type from the loaded prefab and drives it
		// through those calls.
		Captain captain = pirateInstance.GetComponent<Captain>();
		Crusty crusty = crustyObj.GetComponent<Crusty>();

		SetText("Zzz…zz…z.");
		crusty.Sleep(20);
		yield return new WaitForSeconds(3f);
		// An empty line plus a one-second wait gives a visible pause between speakers.
		SetText(string.Empty);
		yield return new WaitForSeconds(1);

		captain.Mumble(6);

		SetText("I don’t think he will\r\n\r\nmove any time soon.");
		yield return new WaitForSeconds(4f);
		SetText(string.Empty);
		yield return new WaitForSeconds(1);
		captain.Mumble(5);

		SetText("Hello? What are\r\n\r\nyou doing here?");
		yield return new WaitForSeconds(3);
		SetText(string.Empty);
		yield return new WaitForSeconds(1);
		SetText("Zzz…zz…z.");
		yield return new WaitForSeconds(3f);
		SetText(string.Empty);
		yield return new WaitForSeconds(1);
		captain.Mumble(2);

		SetText("Wake up and get\r\nout of my way!\r\n\r\nI have treasure to find.");
		yield return new WaitForSeconds(2);
		SetText(string.Empty);
		// The speech is cleared before the angry reaction, so the reaction and Crusty's answer
		// play with no text shown.
		captain.Angry();
		yield return new WaitForSeconds(1);
		crusty.AngryIdle();
		yield return new WaitForSeconds(2);

		crusty.Mumble(0, true);

		SetText("I’m Crusty, and\r\nyou’ve ruined my sleep!");
		yield return new WaitForSeconds(2f);
		SetText(string.Empty);
		yield return new WaitForSeconds(1);
		crusty.AngryIdle();
		captain.Idle();
		captain.Mumble(3);

		SetText("I guess I’ll just\r\nhave to push through.");
		yield return new WaitForSeconds(3);
		captain.Idle();
		captain.Angry();
		SetText(string.Empty);
		yield return new WaitForSeconds(1);

		crusty.Mumble(1, true);

		SetText("Let’s see\r\nwhat you’ve got!");
		yield return new WaitForSeconds(1.5f);
		// Crusty's last line stays on screen for the final 3 seconds, because nothing clears it
		// before the object is destroyed.
		crusty.AngryIdle();

		yield return new WaitForSeconds(1.5f);

		
		// Destroy takes effect at the end of the frame, so the coroutine still reaches the yield
		// below.
		Destroy(gameObject);
		yield return null;
	}
	
	/// <summary>
	/// Roger sequence: waits add up to 21.5 seconds, and each line stays until the next SetText
	/// replaces it.
	/// </summary>
	IEnumerator PlayRogerIntro()
	{
		GameObject rogerObj = Instantiate(Resources.Load("LevelMap/Roger")) as GameObject;
		rogerObj.transform.parent = transform;
		rogerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		RogerHead roger = rogerObj.GetComponent<RogerHead>();
		
		yield return new WaitForSeconds(0.5f);
		SetText("Turn back.\r\n\r\nThe bridge ahead\r\n\r\nis raised.");
		roger.Mumble(0);
		yield return new WaitForSeconds(1);
		// The spell argument is passed through unchanged, and Idle is called two seconds later.
		captain.Spell("o5", false);
		yield return new WaitForSeconds(2);
		captain.Idle();
		SetText("A mighty pirate\r\n\r\ncame and took\r\n\r\nthe Red Jewel from\r\n\r\nthe stone idol’s mouth.");
		roger.Mumble(2);
		yield return new WaitForSeconds(3.5f);
		SetText("Without it you\r\n\r\ncan’t do anything\r\n\r\nwith the bridge so\r\n\r\nI’m stuck here.");
		roger.Mumble(3);
		yield return new WaitForSeconds(3f);
		SetText("Har har har...");
		// Clears the "idle" trigger on the captain's Animator if it is still set, so it cannot be
		// consumed after the laugh starts.
		captain.GetComponent<Animator>().ResetTrigger("idle");
		captain.LaughHarHarHar();
		yield return new WaitForSeconds(2.5f);
		SetText("mighty pirate, you say?");
		captain.Mumble(1);
		yield return new WaitForSeconds(2.5f);
		SetText("I fear no man\r\n\r\nor beast!\r\n\r\nWhere can I find him?");
		captain.Mumble(2);
		yield return new WaitForSeconds(3);
		SetText("Well, if you’re\r\n\r\nso brave,\r\n\r\nhead north-west,\r\n\r\npast Skull Peak.");
		roger.Mumble(3);
		
		yield return new WaitForSeconds(3.5f);
		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// Little Pete sequence: waits total 20.7 seconds, and the last 4.7 seconds show the captain's
	/// final line with an angry reaction part way through.
	/// </summary>
	IEnumerator PlayPeteIntro()
	{
		GameObject peteObj = Instantiate(Resources.Load("LevelMap/LittlePete")) as GameObject;
		peteObj.transform.parent = transform;
		peteObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		LittlePete littlePete = peteObj.GetComponent<LittlePete>();
		
		yield return new WaitForSeconds(0.5f);
		SetText("Huh?!");
		// The surprise plays for half a second with "Huh?!" shown, then Idle and an empty line
		// follow.
		littlePete.Surprise();
		yield return new WaitForSeconds(0.5f);
		SetText(string.Empty);
		littlePete.Idle();
		yield return new WaitForSeconds(1);
		SetText("I’m here for\r\n\r\nthe Red Jewel.\r\n\r\nGive it up!");
		captain.Mumble(1);
		yield return new WaitForSeconds(2.5f);
		SetText("Harr, harr, harr!!! ");
		littlePete.Laugh();
		yield return new WaitForSeconds(1f);
		SetText(string.Empty);
		yield return new WaitForSeconds(1f);
		SetText("You think you\r\n\r\ncan take it from me?");
		littlePete.Mumble(0);
		yield return new WaitForSeconds(2.5f);
		SetText("I do and I will.");
		captain.Mumble(3);
		yield return new WaitForSeconds(3.5f);
		SetText("Tough luck.\r\n\r\nIt’s locked in that chest,\r\n\r\nand I have the only key.");
		littlePete.Mumble(4);
		yield return new WaitForSeconds(3.5f);
		SetText("Challenge accepted!\r\n\r\nYaarrrr!");
		captain.Mumble(6);
		yield return new WaitForSeconds(2.2f);
		captain.Angry();
		// The captain's last line stays on screen through this wait until the destroy.
		yield return new WaitForSeconds(2.5f);


		Destroy(gameObject);
		yield return null;
	}
	
	/// <summary>
	/// Short Roger exchange of two lines over 6.5 seconds in total; it spawns the same Roger prefab
	/// and component as PlayRogerIntro.
	/// </summary>
	IEnumerator PlayRogerGemIntro()
	{
		GameObject rogerObj = Instantiate(Resources.Load("LevelMap/Roger")) as GameObject;
		rogerObj.transform.parent = transform;
		rogerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		RogerHead roger = rogerObj.GetComponent<RogerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Hurry, hurry!\r\n\r\nPut the jewel back\r\n\r\non the idol\r\n\r\nso we can get across!");
		roger.Mumble(2);
		yield return new WaitForSeconds(3);
		SetText("Fine. Hang on.");
		captain.Mumble(2);
		yield return new WaitForSeconds(3f);
		
		Destroy(gameObject);
		yield return null;
	}
	
	/// <summary>
	/// Mr Web sequence: waits total 26.4 seconds, with the captain's laugh followed by a mumble in
	/// the closing 4.2 seconds.
	/// </summary>
	IEnumerator PlayMrWebIntro()
	{
		GameObject mrWebObj = Instantiate(Resources.Load("LevelMap/MrWeb")) as GameObject;
		mrWebObj.transform.parent = transform;
		mrWebObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		MrWeb mrWeb = mrWebObj.GetComponent<MrWeb>();
		
		yield return new WaitForSeconds(0.5f);
		SetText("Huh?!");
		mrWeb.Surprise();
		yield return new WaitForSeconds(0.9f);
		SetText("Why’s he here\r\n\r\nso soon!?\r\n\r\nGood job I locked\r\n\r\nthe gate behind me!");
		mrWeb.Mumble(0);
		yield return new WaitForSeconds(3.2f);
		SetText(" Mr Web!\r\n\r\nWhat are you doing\r\n\r\non MY TREASURE ISLAND?!");
		captain.Mumble(3);
		yield return new WaitForSeconds(3.9f);
		// The "idle" trigger is reset here too before Angry, matching the Roger laugh, so it
		// cannot be consumed after the angry reaction starts.
		captain.GetComponent<Animator>().ResetTrigger("idle");
		captain.Angry();
		SetText("I’ve got a good\r\n\r\nlead on the treasure\r\n\r\n in Mystery Cave. ");
		mrWeb.Mumble(2);
		yield return new WaitForSeconds(3.8f);
		SetText("But you aren’t\r\n\r\ngetting near it!\r\n\r\nThe Stone Gate is locked!");
		mrWeb.Mumble(3);
		yield return new WaitForSeconds(3.6f);
		SetText("I won’t let\r\n\r\nthis stand!");
		captain.Mumble(0);
		yield return new WaitForSeconds(2.9f);
		captain.Angry();
		SetText("And what are\r\n\r\nyou going to do?\r\n\r\nI threw away the key!");
		mrWeb.Mumble(4);
		yield return new WaitForSeconds(3.4f);
		SetText("Yo-ho-ho!\r\n\r\nA challenge, eh?!");
		captain.LaughLong();
		yield return new WaitForSeconds(1.6f);
		captain.Mumble(1);
		yield return new WaitForSeconds(2.6f);
		
		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// Explorer sequence: waits total 22.5 seconds, and the captain's first line covers both SayAha
	/// and a following Mumble.
	/// </summary>
	IEnumerator PlayExplorerIntro()
	{
		GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Explorer")) as GameObject;
		explorerObj.transform.parent = transform;
		explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		ExplorerHead explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nWhat’s going on here?");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);
		yield return new WaitForSeconds(2.9f);
		SetText("Yikes, not so loud!\r\n\r\nHere be monsters about,\r\n\r\nmate...shhh.");
		explorer.Mumble(2);
		yield return new WaitForSeconds(4.2f);
		SetText("Monsters?\r\n\r\nWhat monsters?");
		captain.Mumble(1);
		yield return new WaitForSeconds(2.5f);
		SetText("Fiends that smashed\r\n\r\nthis magic lock and\r\n\r\ntook the jewels from it!");
		explorer.Mumble(3);
		yield return new WaitForSeconds(4.8f);
		// Angry and then Mumble both run under this one line, 1.5 seconds apart.
		SetText("Arr,\r\n\r\nstorms and blazes!\r\n\r\nBy Neptune’s beard,\r\n\r\nI’ll get them back!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(4);
		yield return new WaitForSeconds(4.6f);
		
		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// Follow-up with the same Explorer prefab and component; waits total 17.9 seconds.
	/// </summary>
	IEnumerator PlayExplorerGateOpen()
	{
		GameObject explorerObj = Instantiate(Resources.Load("LevelMap/Explorer")) as GameObject;
		explorerObj.transform.parent = transform;
		explorerObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);
		
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();
		ExplorerHead explorer = explorerObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nI have found\r\n\r\nthe missing jewels.");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);
		yield return new WaitForSeconds(2.9f);
		SetText("I’m impressed!\r\n\r\nBut your journey\r\nisn’t over...");
		explorer.Mumble(2);
		yield return new WaitForSeconds(4.2f);
		SetText("Arr,\r\n\r\nWhat else awaits me?");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(1);
		yield return new WaitForSeconds(2.5f);
		SetText("Deadly lava\r\nblocks the way.\r\n\r\nBut maybe YOU can\r\nclear the path!");
		explorer.Mumble(4);
		yield return new WaitForSeconds(4.8f);
		
		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// The captain speaks alone here, with no character prefab loaded; waits total 12.3 seconds.
	/// </summary>
	IEnumerator PlayLavaDialogue()
	{
		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		
		Captain captain = pirateInstance.GetComponent<Captain>();

		yield return new WaitForSeconds(0.5f);
		SetText("Aha!\r\n\r\nThis must be\r\nthe deadly lava.\r\n\r\nLooks dangerous!");
		captain.SayAha(0);
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);
		yield return new WaitForSeconds(2.9f);
		// Two mumbles run back to back under the first line before the second line appears.
		captain.Mumble(1);
		yield return new WaitForSeconds(2.9f);
		SetText("Maybe I can find\r\n\r\na way to open\r\n\r\nthat dam...");
		captain.Mumble(2);
		yield return new WaitForSeconds(4.5f);


		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// Skeleton sequence: the skeleton prefab is spawned only to be shown and gets no calls, and
	/// all animation comes from the captain; waits total 14.6 seconds.
	/// </summary>
	IEnumerator PlaySkeletonDialogue()
	{
		GameObject skeletonObj = Instantiate(Resources.Load("LevelMap/Skeleton")) as GameObject;
		skeletonObj.transform.parent = transform;
		skeletonObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);

		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);

		Captain captain = pirateInstance.GetComponent<Captain>();
		

		yield return new WaitForSeconds(0.5f);
		SetText("Arrrrr!\r\n\r\nAn undead skeleton!\r\n\r\nPrepare for defeat\r\nye evil scallywag!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(0);
		yield return new WaitForSeconds(2.2f);
		captain.Mumble(1);
		yield return new WaitForSeconds(2.4f);
		// The "..." line fills a three-second silent beat with no animation call.
		SetText("...");
		yield return new WaitForSeconds(3f);
		SetText("Haha...Dead men tell\r\nno tales I suppose!");
		captain.LaughShort();
		yield return new WaitForSeconds(1f);
		captain.Mumble(2);
		yield return new WaitForSeconds(4f);

		Destroy(gameObject);
		yield return null;

	}

	/// <summary>
	/// Simon sequence: waits total 15.4 seconds.
	/// </summary>
	IEnumerator PlaySimonDialogue()
	{
		GameObject simonObj = Instantiate(Resources.Load("LevelMap/Simon")) as GameObject;
		simonObj.transform.parent = transform;
		simonObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);

		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);

		Captain captain = pirateInstance.GetComponent<Captain>();
		// The Simon prefab is driven through an ExplorerHead component, so it must carry one or
		// this call fails.
		ExplorerHead simon = simonObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Scurvy Simon!\r\n\r\nWe meet again…");
		captain.Mumble(0);
		yield return new WaitForSeconds(2.9f);
		SetText("Stay back Le Match,\r\n\r\nI got here first!");
		simon.Mumble(2);
		yield return new WaitForSeconds(4.2f);
		SetText("Move it, Simon\r\n\r\nI need to pull\r\nthat lever.");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(1);
		yield return new WaitForSeconds(2.5f);
		SetText("Then prepare to\r\ntaste steel!");
		simon.Mumble(4);
		yield return new WaitForSeconds(3.8f);
		
		Destroy(gameObject);
		yield return null;
	}

	/// <summary>
	/// Wizard sequence, the longest of the Explorer-style ones: waits total 26.5 seconds.
	/// </summary>
	IEnumerator PlayWizardDialogue()
	{
		GameObject wizardObj = Instantiate(Resources.Load("LevelMap/Wizard")) as GameObject;
		wizardObj.transform.parent = transform;
		wizardObj.transform.localPosition = new Vector3(1.87f, 1.46f, 0);

		GameObject pirateInstance = Instantiate(CaptainPrefab);
		pirateInstance.transform.parent = transform;
		pirateInstance.transform.localPosition = new Vector3(-1.87f, 1.46f, 0);
		pirateInstance.transform.localScale = new Vector3(0.8f, 0.8f, 1);

		Captain captain = pirateInstance.GetComponent<Captain>();
		// The Wizard prefab also depends on an ExplorerHead component for its Mumble calls.
		ExplorerHead wizard = wizardObj.GetComponent<ExplorerHead>();

		yield return new WaitForSeconds(0.5f);
		SetText("Ah, Le Match!\r\n\r\nyou’ve arrived.");
		wizard.Mumble(0);
		yield return new WaitForSeconds(3.9f);
		SetText("You know my name?");
		captain.Mumble(0);
		yield return new WaitForSeconds(2.2f);
		SetText("Yes. I also know\r\n\r\nyou seek the\r\n\r\nlegendary treasure.");
		wizard.Mumble(1);
		yield return new WaitForSeconds(3.9f);
		SetText("Turn back while\r\n\r\nyou still can,\r\n\r\nCaptain.");
		wizard.Mumble(2);
		yield return new WaitForSeconds(4.2f);
		SetText("Arrrr...\r\n\r\nI NEVER turn back!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(2);
		yield return new WaitForSeconds(2.5f);
		SetText("Perhaps you are worthy…\r\n\r\nDare you face my test?");
		wizard.Mumble(4);
		yield return new WaitForSeconds(3.8f);
		SetText("Arrrr...\r\n\r\nChallenge accepted!");
		captain.Angry();
		yield return new WaitForSeconds(1.5f);
		captain.Mumble(3);
		yield return new WaitForSeconds(2.5f);

		// The captain's final line stays on screen through the last 2.5-second wait before the
		// object and both characters are removed.
		Destroy(gameObject);
		yield return null;
	}


}
