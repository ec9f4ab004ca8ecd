using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
/// <summary>
/// Generates a random problem where the player must
/// press a given set of keys(with names for a description)
/// in a certain order.
/// 
/// The order can be categorized as ascending (usually ascii),
/// descending or the order given in the problem text itself,
/// or inorder.
/// </summary>
public class RandomProblemGenerator : MonoBehaviour
{
    public GUIText problemText;
    public int problemSequenceLength = 3;
    /// <summary>
    /// range of seconds before next problem in seconds.
    /// </summary>
    public int rangeStart;
    public int rangeEnd;
    // names mean nothing, keys will be used for ascii stuff.
    // we use dictionaries to keep track of names
    private Dictionary<KeyCode, string> keysWithNames = new Dictionary<KeyCode, string>(){
        {KeyCode.Q, "kool bore"},
        {KeyCode.E, "fuel tank cap"},
        {KeyCode.T, "side valve"},
        {KeyCode.Y, "transportguard"},
        {KeyCode.U, "cast iron camshaft"},
        {KeyCode.I, "dual ball bearings"},
        {KeyCode.O, "ignition system"},
        {KeyCode.P, "high oil fill tube"},
        {KeyCode.F, "pressure lubrication"},
        {KeyCode.G, "foam air cleaner"},
        {KeyCode.H, "dura-bore"},
        {KeyCode.J, "lo-tone muffler"},
        {KeyCode.K, "v-twin cylinder engine"},
        {KeyCode.L, "gross torque"},
        {KeyCode.Z, "float feed carburetor"},
        {KeyCode.X, "fuel injection system"},
        {KeyCode.C, "fuel filter"},
        {KeyCode.V, "overhead valve"},
        {KeyCode.B, "mechanical governor"},
        {KeyCode.N, "compression release"},
        {KeyCode.M, "super lo-tone muffler"},
        {KeyCode.Alpha0, "debris management system"},
        {KeyCode.Alpha1, "oil bath air cleaner"},
        {KeyCode.Alpha2, "direct overhead valve"},
        {KeyCode.Alpha3, "single cylinder engine"},
        {KeyCode.Alpha4, "cartridge air cleaner"},
        {KeyCode.Alpha5, "splash lubrication"},
        {KeyCode.Alpha6, "anti-vibration system"},
        {KeyCode.Alpha7, "starting system"},
        {KeyCode.Alpha8, "forged crankshaft"},
        {KeyCode.Alpha9, "weight measurer"}
    };

    // for the problem's description
    private Dictionary<string, string[]> ordersWithVerbs = new Dictionary<string,string[]>(){
        // names describe the order the items inside of the array.
        // now that I think about it, a better naming scheme would be
        // "similarity". The verbs for inorder would be loose and open ended, quite literally
        // in order. the verbs for descending would all have to be... well, descending. Even though
        // technically, the order they're next to each other doesn't matter.
        {"inorder",   new string[] {"booster", "catalytic converter", "radio channel", "exhaust system", "oxygen sensor", "emergency exit", "altimeter", "propane burner", "parachute valve cord", "propane fuel tanks"}},
        {"ascending", new string[] {"cylinder heads", "piston liners", "air boxes", "varlometers", "sump pans", "distributor caps", "ignition leads", "spark plugs", "compass", "boost pressure sensors"}},
        {"descending", new string[] {"piston engine valves", "intercooler", "turbocharger gaskets", "pollen filters", "oil seals", "flywheel", "diagnostic system", "connecting rod", "battery", "pyrometer"}}
    };

    private GameController gameController;
    private PilotController pilotController;

    // privates related to generator logic
    private bool problemTimerSet = false;
	private bool inProblem = false;
	private float nextProblemTime;
	private float problemTimerStart;
    /// <summary>
    /// starts by finding this game's gameController script
    /// and pilotcontroller script.
    /// </summary>
	private void Start(){
        findGameController();
        findPilotController();
        problemText.text = string.Empty;
	}

    /// <summary>
    /// Generates next problem overtime?
    /// </summary>
	private void Update(){
        // Stopping coroutines ends an active GenerateProblem early, so inProblem stays true and no
        // new problem is scheduled.
        if (gameController.getGameOver()){//game is over so this should stop too.
            StopAllCoroutines();
        } else if (!inProblem){
            if (!problemTimerSet){
                // the moment this is set it will be shown in the console,
                // inside the debugger, saying how long until the next problem.
                nextProblemTime = UnityEngine.Random.Range(rangeStart, rangeEnd);
                Debug.Log("Problem timer set: " + nextProblemTime + " seconds");
                problemTimerStart = Time.time;
                problemTimerSet = true;
            } else if ((Time.time - problemTimerStart) >= nextProblemTime){
                inProblem = true;
                Debug.Log("Initiating problem state\nStoppping all regular coroutines");
                // Regular routines stay paused until the problem coroutine finishes and restarts
                // them.
                gameController.pauseRegularRoutines();
                StartCoroutine(GenerateProblem(problemSequenceLength));
            }
        }
	}

    /// <summary>
    /// Generates a new problem. sequenceLength is the length
    /// of how many keys the player shall input to solve
    /// the problem.
    /// </summary>
    public IEnumerator GenerateProblem(int sequenceLength){
        //check if input is valid.
        if (sequenceLength <= 0){
            throw new Exception("Problems cannot have zero or a negative sequence length");
        }
        //generate random keys based on sequenceLength.
        //we need to create random keys this way because we cannot have the same
        //key more than once. Otherwise, this would make the problem very confusing to solve.
        List<KeyCode> usableKeys = keysWithNames.Keys.ToList();
        KeyCode[] actions = generateUniqueRandomArray(sequenceLength, usableKeys);
        //we now randomly generate an order that the player can see in the problem text.
        string order = randomOrdering();
        //we now sort the array by its order, to gain an actual order to the items.
        KeyCode[] ordered = sortByOrdering(actions, order);
        
        float startTime = Time.time;
        Debug.Log("Actions: " + KeyCodeArrayToString(actions) + "\nOrdering:"
            + order + "\nOrdered: " + KeyCodeArrayToString(ordered));
        // tell gameController to switch music for the player.
        StartCoroutine(gameController.switchMusic());

        // display problem's text
        problemText.text = "What's that weird sound coming from the engine?";
        yield return new WaitForSeconds(4);
        problemText.text = "Uh oh, this isn't looking good!";
        yield return new WaitForSeconds(3);

        // show instructions to player.
        pilotController.problemState = true;
        // The text lists keys in the unsorted generation order; for ascending or descending the
        // player must reorder them by KeyCode value, not by the names shown.
        problemText.text = generateProblemText(actions, order);
        if (gameController.coop){
            // give the player 2 sharp hazards to make checking against the problem much more intensive.
            gameController.enableSharpHazards = true;
        }
        // sequenceLength is at least 1 here, so ordered[0] exists.
        int i = 0;
        KeyCode currKey = ordered[i];
        while(i < sequenceLength){
            // keycodes are handled.
            yield return StartCoroutine(WaitForKey(currKey));
            i++;
            // Skipping the read after the last key keeps the index inside ordered.
            if (i != sequenceLength){
                // this will prevent index out of bounds.
                currKey = ordered[i];
            }
        }
        
        // compute time bonus. This could be done more accurately, but I wanted
        // the score to only be based off of integer numbers.
        int timeScore = (int)pilotController.dropDownTime - (int)(Time.time - startTime);

        // display success text, switch music.
        StartCoroutine(gameController.switchMusic());
        problemText.text = "Looks like the engine is working again! Let's go!\n" + timeScore + " points time bonus!";
        pilotController.problemState = false;
        yield return new WaitForSeconds(3);

        // finish problem logic, restart other logic.
        gameController.AddScore(timeScore);
        gameController.increaseHazardDifficulty();
        increaseProblemDifficulty();

        problemText.text = string.Empty;
        gameController.startRegularRoutines();
        // Clearing both flags only after the bonus screen makes Update schedule a fresh random
        // delay for the next problem.
        inProblem = false;
        problemTimerSet = false;
    }

    /// <summary>
    /// waits for a key to get pressed.
    /// </summary>
    /// <returns>The for key.</returns>
    /// <param name="key">Key.</param>
    private IEnumerator WaitForKey(KeyCode key)
    {
        // GetKeyUp fires on release, so holding the key does not count until it is let go; presses
        // of other keys are ignored, not penalised.
        while (!Input.GetKeyUp(key))
            yield return null;
        Debug.Log(key + " pressed");
        // The short pause keeps the same release from being seen again by the next WaitForKey.
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Generates an unique random array of keys based on the given length.
    /// </summary>
    /// <param name="length">Length.</param>
    /// <param name="keyList">list of keys to use.</param>
    public KeyCode[] generateUniqueRandomArray(int length, List<KeyCode> keyList){
        // With 31 named keys, problemSequenceLength above 31 throws here.
        if (length > keyList.Count){
            throw new Exception("Cannot generate unique list by lack of unique values.\n available numbers: "
                + keyList.Count + ", desired length: " + length + ".");
        }
        // Drawing from a copy and removing each pick guarantees no key repeats and leaves keyList
        // untouched.
        List<KeyCode> remainingKeys = new List<KeyCode>(keyList);
        KeyCode[] options = new KeyCode[length];
        for (int i = 0; i < length; i++){
            int index = UnityEngine.Random.Range(0, remainingKeys.Count);
            options[i] = remainingKeys[index];
            remainingKeys.RemoveAt(index);
        }
        return options;
    }
    /// <summary>
    /// Sorts the given array with the given order.
    /// </summary>
    /// <returns>The by order.</returns>
    /// <param name="arr">Arr.</param>
    /// <param name="order">Ascending, Descending or Inorder</param>
    public KeyCode[] sortByOrdering(KeyCode[] arr, string order){
        if (order == null){
            throw new Exception("order is null");
        }
        // I don't know why I made this order a string, but I don't
        // feel like changing it at this point.
        switch (order){
            case "ascending":
                KeyCode[] ascending = ShallowCopyKeyCodeArray(arr);
                // KeyCode sorts by its enum numeric value, so letters and digits are ordered by
                // those values, not by the part names.
                Array.Sort(ascending);
                return ascending;
            case "descending":
                KeyCode[] descending = ShallowCopyKeyCodeArray(arr);
                Array.Sort(descending);
                Array.Reverse(descending);
                return descending;
            case "inorder":
                // The same array is returned, not a copy.
                return arr;
            default:
                throw new Exception("'" + order + "' is not a valid order");
        }
    }
    /// <summary>
    /// Generates a problem text that follows the given
    /// arrangement of game objects, and order.
    /// </summary>
    /// <returns>The problem text.</returns>
    /// <param name="arr">Arr.</param>
    public string generateProblemText(KeyCode[] arr, string order){
        // The main part name only hints at the order: it is drawn from the list stored under that
        // order's key.
        string text = "Oh no!\n The main engine part '" + ordersWithVerbs[order][UnityEngine.Random.Range(0, ordersWithVerbs[order].Length)] +
            "' is broken!\nQuick! Fix these smaller parts in the right order:\n";
        for(int i = 0; i < arr.Length; i++){
            string keyName = keysWithNames[arr[i]];
            // A line break goes in before every third name, so three names per line.
            if (i != 0 && ((i % 3) == 0)){
                text = text + "\n";
            }
            text = text + keyName + ", ";
        }
        // Requires a non-empty arr; with none the Remove index would be negative.
        text = text.Remove(text.Length - 2, 2);//remove "," and " " from the last element.
        return text;
    }
    private void increaseProblemDifficulty(){
        // Integer division: 3/3 = 1 makes length 4, then 3/4 = 0, so length grows from 3 to 4 once
        // and then stays put. Starting at 1 it goes 1, 4; starting at 2 it goes 2, 3, 4.
        problemSequenceLength = problemSequenceLength + (3 / problemSequenceLength);
        // Uses the new length. Example: dropDownTime 10 and new length 4 give 10 + 0.75 * 2.5 =
        // 11.875.
        pilotController.dropDownTime = pilotController.dropDownTime + (0.75f * (pilotController.dropDownTime / problemSequenceLength));
    }
    /// <summary>
    /// Gets random order (ascending, descending or inorder).
    /// </summary>
    /// <returns>The ordering.</returns>
    public string randomOrdering(){
        // The int Range excludes its upper bound, so every entry can be drawn.
        return ordersWithVerbs.Keys.ToArray()[UnityEngine.Random.Range(0, ordersWithVerbs.Count)];
    }

    /// <summary>
    /// Shallows the copy key code array.
    /// </summary>
    /// <returns>The copy key code array.</returns>
    /// <param name="arr">Arr.</param>
    public static KeyCode[] ShallowCopyKeyCodeArray(KeyCode[] arr){
        KeyCode[] output = new KeyCode[arr.Length];
        for(int i = 0; i < arr.Length; i++){
            output[i] = arr[i];
        }
        return output;
    }
    
    /// <summary>
    /// Key codes the array to string.
    /// </summary>
    /// <returns>The array to string.</returns>
    /// <param name="arr">Arr.</param>
    public static string KeyCodeArrayToString(KeyCode[] arr){
        string str = "{";
        for (int i = 0; i < arr.Length; i++){
            str = str + arr[i].ToString() + ", ";
        }
        // An empty array would make this Remove throw.
        str = str.Remove(str.Length - 2, 2);//remove ", " at the end of the array of strings.
        str = str + "}";
        return str;
    }

    /// <summary>
    /// Finds the game controller.
    /// </summary>
    public void findGameController(){
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        // When the tag is missing the field stays null and Update throws on first use.
        if (gameControllerObject != null){
            gameController = gameControllerObject.GetComponent<GameController>();
        } else if (gameControllerObject == null){
            Debug.Log("Cannot find 'GameController' script");
        }
    }
    /// <summary>
    /// Finds the player controller.
    /// </summary>
    public void findPilotController(){
        GameObject playerObject = GameObject.FindWithTag("Player");
        // When the tag is missing the field stays null and GenerateProblem throws when it sets
        // problemState.
        if (playerObject != null){
            pilotController = playerObject.GetComponent<PilotController>();
        } else if (playerObject == null){
            Debug.Log("Cannot find 'PilotController' script");
        }
    }
}
