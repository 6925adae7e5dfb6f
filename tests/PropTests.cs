/*
 * Builds interactive props on a flat OverWorld floor in code, then drives them as a player would:
 * holding the use key through InputFeed, or moving the player or creatures into trigger volumes.
 * After running frames it checks positions, states and flags. Most tests then save with
 * SequenceTests.Save and reload the scene, to show the prop keeps its state, and some use it again
 * after the reload. Button places a frobbable prop just ahead of the player's position, Block
 * gives a placeholder transform for doors, gates and elevator cars, Listener gives a one-step FSM
 * for puzzles that send a PlayMaker event, and Pad assembles a scanner pad.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>Interactive props: doors, elevators, airlocks, gate wheels, puzzle sockets, scanners, buttons.</summary>
public class PropTests
{
    static void Boot(System.Action content)
    {
        // The floor is built first in the same content callback, so each test's props and
        // creatures have ground under them.
        Game.Boot("2-OverWorld", frames: 20, content: () => { CreatureScene.Floor(); content(); });
    }

    /// <summary>Holds the use key for frames, then lets go, as the player frobs what is ahead.</summary>
    static void Frob(int frames = 3)
    {
        InputFeed.KeyDown(KeyCode.F);
        Game.Run(frames);
        InputFeed.KeyUp(KeyCode.F);
        // The two frames after the release let the key-up be handled before the test checks
        // anything.
        Game.Run(2);
    }

    /// <summary>A button of type T the player faces, within reach ahead (+z), as a scene places it.</summary>
    static T Button<T>(string name) where T : Component
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        // Set 1.2 units ahead along +z, the direction the player faces.
        go.transform.position = new Vector3(0f, 0f, 1.2f);
        // A BoxCollider is added before the component of type T, which then finds it already
        // present.
        go.AddComponent<BoxCollider>();
        T button = go.AddComponent<T>();
        GameScenes.FillArt(button);
        return button;
    }

    /// <summary>
    /// A placeholder object at a given position. The transform it returns is what the props move.
    /// </summary>
    static Transform Block(string name, Vector3 at)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.transform.position = at;
        return go.transform;
    }

    [Fact]
    public void FrobbingTheDoorButtonOpensTheDoorAndTheOpenDoorIsSaved()
    {
        DoorScript door = null;
        Boot(() =>
        {
            door = Block("Door", new Vector3(10f, 0f, 0f)).gameObject.AddComponent<DoorScript>();
            // The door should rise 3 units over 0.5 seconds: from (10,0,0) to (10,3,0).
            door.m_openDistance = 3f;
            door.m_openTime = 0.5f;
            Button<DoorButtonScript>("DoorButton").m_door = door;
        });

        Frob();
        Game.Run(10);
        float y = door.transform.position.y;
        // Ten frames after the frob, y lies strictly between 0 and 3, so the door moves over time
        // instead of jumping to its end.
        Assert.True(y > 0f && y < 3f, "door mid-way at " + y + "\n" + string.Join("\n", Game.Log));
        Game.Run(30);
        Assert.Equal(new Vector3(10f, 3f, 0f), door.transform.position);

        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        // Right after the reload the door is already at its open position, before any frame moves
        // it.
        Assert.Equal(new Vector3(10f, 3f, 0f), door.transform.position);
        Game.Run(30);
        Frob();
        Game.Run(40);
        // The second frob after the reload brings the door back down to y 0.
        Assert.Equal(new Vector3(10f, 0f, 0f), door.transform.position);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>A PlayMaker FSM on go that moves from Idle to the state named by the event it is sent.</summary>
    static PlayMakerFSM Listener(GameObject go, string eventName)
    {
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        Fsm machine = fsm.Fsm;
        FsmState idle = new FsmState(machine) { Name = "Idle" };
        // The only transition leads from Idle, on the event named eventName, to a state with the
        // same name. This lets a test read the event it received from ActiveStateName, as
        // Listener(go, "Solved") does.
        idle.Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent(eventName), ToState = eventName } };
        machine.States = new[] { idle, new FsmState(machine) { Name = eventName } };
        // StartState is named explicitly so the machine begins in Idle.
        machine.StartState = "Idle";
        return fsm;
    }

    [Fact]
    public void ElevatorButtonRidesTheCarUpAndItsStateIsSavedAndTheCallVolumeCallsTheOldElevator()
    {
        ElevatorReplaceScript elevator = null;
        ElevatorButtonScript button = null;
        GameObject safety = null;
        ElevatorScript oldElevator = null;
        Boot(() =>
        {
            elevator = new GameObject("Elevator").AddComponent<ElevatorReplaceScript>();
            GameScenes.FillArt(elevator);
            elevator.m_elevatorTransform = Block("Car", new Vector3(10f, 0f, 0f));
            elevator.m_elevatorBottomPosition = Block("Bottom", new Vector3(10f, 0f, 0f));
            // The car runs from the bottom at y 0 to the top at y 8, taking 0.5 seconds upward.
            elevator.m_elevatorTopPosition = Block("Top", new Vector3(10f, 8f, 0f));
            elevator.m_currentElevatorState = ElevatorSubState.AtBottom;
            elevator.m_timeUp = 0.5f;
            safety = new GameObject("Safety");
            // The safety collision starts inactive. It is expected to be on only while the car is
            // moving.
            safety.SetActive(false);
            elevator.m_safetyCollision = new[] { safety };
            button = Button<ElevatorButtonScript>("ElevatorButton");
            button.m_elevatorScript = elevator;
            button.m_callUp = true;

            oldElevator = Block("OldElevator", new Vector3(-10f, 0f, 0f)).gameObject.AddComponent<ElevatorScript>();
            // The old elevator gets a 1-second clip named ElevatorUp, which the call volume's
            // trigger is expected to start.
            oldElevator.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "ElevatorUp", length = 1f }, "ElevatorUp");
            ElevatorCallScript call = Block("CallVolume", new Vector3(-10f, 0f, 20f)).gameObject.AddComponent<ElevatorCallScript>();
            // The placeholder's MeshRenderer is switched off, so the call volume is an invisible
            // trigger.
            call.GetComponent<MeshRenderer>().enabled = false;
            call.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            call.Elevator = oldElevator;
        });

        Frob();
        // The state changes within the frob itself, without waiting for the car to reach the top.
        Assert.Equal(ElevatorSubState.InMotionUp, elevator.m_currentElevatorState);
        Assert.True(safety.activeSelf);
        Assert.True(button.m_hasBeenPressed);
        Game.Run(40);
        Assert.Equal(ElevatorSubState.AtTop, elevator.m_currentElevatorState);
        Assert.Equal(new Vector3(10f, 8f, 0f), elevator.m_elevatorTransform.position);
        Assert.False(safety.activeSelf);
        Frob(); // already up: an up press does nothing
        Assert.Equal(ElevatorSubState.AtTop, elevator.m_currentElevatorState);

        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        // The reload brings back AtTop, the car's top position and the button's pressed flag.
        Assert.Equal(ElevatorSubState.AtTop, elevator.m_currentElevatorState);
        Assert.Equal(new Vector3(10f, 8f, 0f), elevator.m_elevatorTransform.position);
        Assert.True(button.m_hasBeenPressed);

        // Moves the player into the call volume, which sits at the same position.
        WorldManager.s_PlayerObject.transform.position = new Vector3(-10f, 0f, 20f);
        Game.Run(3);
        Assert.True(oldElevator.animation.IsPlaying("ElevatorUp"));
        Assert.True(oldElevator.Activated);
        Assert.False(oldElevator.AtBottom);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void AirlockButtonCyclesBothDoorsOpensToSpaceAndTheOpenAirlockIsSaved()
    {
        AirlockControlScript airlock = null;
        DamageVolume space = null;
        Boot(() =>
        {
            airlock = new GameObject("Airlock").AddComponent<AirlockControlScript>();
            GameScenes.FillArt(airlock);
            airlock.m_innerDoor = Block("Inner", new Vector3(10f, 0f, 0f));
            airlock.m_outerDoor = Block("Outer", new Vector3(14f, 0f, 0f));
            // Inner door at x 10 should open by 2 units and outer door at x 14 by 4 units, each in
            // 0.25 seconds.
            airlock.m_innerDoorOffset = 2f;
            airlock.m_outerDoorOffset = 4f;
            airlock.m_innerDoorMoveTime = airlock.m_outerDoorMoveTime = 0.25f;
            space = new GameObject("Space").AddComponent<DamageVolume>();
            space.m_volumeActive = false;
            airlock.m_spaceVolume = space;
            Button<AirlockButtonScript>("AirlockButton").m_airlock = airlock;
        });

        Frob();
        Game.Run(10);
        // Ten frames in, the inner door is moving but the space volume is still off. The volume
        // only turns on once both doors are fully open.
        Assert.False(space.m_volumeActive);
        Assert.True(airlock.m_innerDoor.position.y > 0f);
        Game.Run(30);
        Assert.True(space.m_volumeActive);
        Assert.Equal(new Vector3(10f, 2f, 0f), airlock.m_innerDoor.position);
        Assert.Equal(new Vector3(14f, 4f, 0f), airlock.m_outerDoor.position);

        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        // After the reload the space volume is on and the outer door is open.
        Assert.True(space.m_volumeActive);
        Assert.Equal(new Vector3(14f, 4f, 0f), airlock.m_outerDoor.position);
        Game.Run(30);
        Frob();
        Game.Run(40);
        // Frobbing again closes both doors back to y 0 and turns the space volume off.
        Assert.False(space.m_volumeActive);
        Assert.Equal(new Vector3(10f, 0f, 0f), airlock.m_innerDoor.position);
        Assert.Equal(new Vector3(14f, 0f, 0f), airlock.m_outerDoor.position);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void GateWheelRaisesTheGateWhileHeldStopsWhenLetGoAndKeepsItsProgressOverASave()
    {
        GateWheel wheel = null;
        Boot(() =>
        {
            wheel = Button<GateWheel>("GateWheel");
            // Raising takes 1 second in total, over the gate's 4-unit rise from y 0 to y 4.
            wheel.m_raiseTime = 1f;
            wheel.m_Gate = Block("Gate", new Vector3(10f, 0f, 0f));
            wheel.m_GateTarget = Block("GateTarget", new Vector3(10f, 4f, 0f));
            foreach (string name in new[] { "m_gateSound", "m_gateUpSound", "m_wheelSound" })
            {
                // The three sound fields are set by reflection to SECTR audio sources on the wheel
                // itself.
                GameScenes.SetField(wheel, name, wheel.gameObject.AddComponent<SECTR_AudioSource>());
            }
        });

        // Held for 30 frames, the gate should end part way, between 1.2 and 2.8.
        Frob(30);
        float held = wheel.m_Gate.position.y;
        Assert.InRange(held, 1.2f, 2.8f);
        Game.Run(20);
        // Twenty frames after the key is released, y is exactly unchanged, so raising stops the
        // moment the wheel is let go.
        Assert.Equal(held, wheel.m_Gate.position.y);

        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        // After the reload the gate must be within 0.3 of where it stopped.
        Assert.InRange(wheel.m_Gate.position.y, held - 0.3f, held + 0.3f);
        Game.Run(30);
        // Holding for 60 frames from part way up is enough for the gate to reach its target at y
        // 4.
        Frob(60);
        Assert.Equal(new Vector3(10f, 4f, 0f), wheel.m_Gate.position);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void SpoutSocketIsSolvedByItsKeyCreatureAndUnsolvedWhenTheKeyDies()
    {
        SpoutPuzzleScript socket = null;
        PlayMakerFSM fsm = null;
        BodyComponentNPC key = null, other = null;
        GameObject dry = null, wet = null;
        ScriptedSequenceTrigger waterfall = null;
        Boot(() =>
        {
            socket = Block("Spout", new Vector3(10f, 0f, 0f)).gameObject.AddComponent<SpoutPuzzleScript>();
            socket.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            GameScenes.FillArt(socket);
            fsm = Listener(socket.gameObject, "Solved");
            key = CreatureScene.Creature("Plug", new Vector3(20f, 0f, 0f));
            other = CreatureScene.Creature("Bug", new Vector3(-20f, 0f, 0f));
            // The socket's key is the Plug creature's own ID, so the Bug does not match it.
            socket.KeyID = key.GetComponent<BehaviorComCreature>().m_selfIDCreature;
            socket.m_releaseKey = true;
            dry = new GameObject("Dry");
            wet = new GameObject("Wet");
            wet.SetActive(false);
            socket.ActiveWhenUnsolved = new[] { dry };
            socket.ActiveWhenSolved = new[] { wet };
            waterfall = SequenceTests.Sequence("Waterfall", new Vector3(0f, 0f, -30f), 1f);
            socket.WaterfallAnim = waterfall;
        });

        // A creature that is not the key, standing in the socket, leaves the puzzle unsolved.
        other.transform.position = socket.transform.position;
        Game.Run(3);
        Assert.False(socket.bSolved);
        other.transform.position = new Vector3(-20f, 0f, 0f);
        key.transform.position = socket.transform.position;
        Game.Run(3);
        Assert.True(socket.bSolved);
        Assert.Equal("Solved", fsm.ActiveStateName);
        Assert.True(wet.activeSelf);
        Assert.False(dry.activeSelf);
        // Solving the socket stops the waterfall sequence from being triggered.
        Assert.False(waterfall.m_canBeenTriggered);
        // With m_releaseKey set, the key is taken into the socket as a child and its body
        // component is disabled while it is held.
        Assert.Same(socket.transform, key.transform.parent);
        Assert.False(key.enabled);

        // Released after two seconds, the key keeps the socket solved while it lives.
        Game.Run(150);
        // Freed from the socket, the key has no parent.
        Assert.Null(key.transform.parent);
        Assert.True(socket.bSolved);
        // 100 damage kills the key, and the socket goes back to unsolved, with the dry object
        // active and the waterfall able to trigger again.
        key.TakeDamage(100, null, DamageType.Scripted, Vector3.zero);
        Game.Run(3);
        Assert.False(socket.bSolved);
        Assert.True(dry.activeSelf);
        Assert.False(wet.activeSelf);
        Assert.True(waterfall.m_canBeenTriggered);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void TwoScannedPadsOpenTheElevatorDoorAndStaySolvedOverASave()
    {
        Scanner padOne = null, padTwo = null;
        ElevatorDoorPuzzle puzzle = null;
        BodyComponentNPC bug = null;
        Boot(() =>
        {
            puzzle = new GameObject("ElevatorDoorPuzzle").AddComponent<ElevatorDoorPuzzle>();
            GameScenes.FillArt(puzzle);
            puzzle.m_ElevatorDoor = Block("ElevatorDoor", new Vector3(0f, 0f, 30f));
            puzzle.m_openDirection = new Vector3(0f, 3f, 0f);
            puzzle.m_openTime = 0.25f;
            puzzle.m_ElevatorLight = new GameObject("Light").AddComponent<Light>();
            padOne = Pad("PadOne", new Vector3(10f, 0f, 0f), puzzle);
            padTwo = Pad("PadTwo", new Vector3(-10f, 0f, 0f), puzzle);
            puzzle.m_padOne = padOne;
            puzzle.m_padTwo = padTwo;
            bug = CreatureScene.Creature("Bug", new Vector3(-20f, 0f, 0f));
        });
        // The first lamp of the first pad. It starts red.
        Light light = padOne.m_light[0];
        Assert.Equal(Color.red, light.color);

        // A pad the player stands on lights green, and goes red again once they step off.
        WorldManager.s_PlayerObject.transform.position = padOne.transform.position;
        Game.Run(3);
        Assert.Equal(Color.green, light.color);
        WorldManager.s_PlayerObject.transform.position = Vector3.zero;
        Game.Run(3);
        Assert.Equal(Color.red, light.color);

        WorldManager.s_PlayerObject.transform.position = padOne.transform.position;
        bug.transform.position = padTwo.transform.position;
        Game.Run(30);
        // The player on one pad and a creature on the other solve both pads.
        Assert.True(padOne.m_puzzleSolved && padTwo.m_puzzleSolved);
        // The door's closed position (0,0,30) plus the open direction (0,3,0) gives (0,3,30).
        Assert.Equal(new Vector3(0f, 3f, 30f), puzzle.m_ElevatorDoor.position);
        Assert.Equal(Color.green, puzzle.m_ElevatorLight.color);

        WorldManager.s_PlayerObject.transform.position = Vector3.zero;
        Game.Run(3);
        // Once the puzzle is solved, the lamp stays green after the player steps off. Before
        // solving, stepping off turned it red.
        Assert.Equal(Color.green, light.color);
        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        Assert.True(padOne.m_puzzleSolved);
        // After the reload the pad is still solved and its lamp is still green, before any frame
        // runs.
        Assert.Equal(Color.green, padOne.m_light[0].color);
        Game.Run(30);
        Assert.Equal(new Vector3(0f, 3f, 30f), puzzle.m_ElevatorDoor.position);
        Assert.Empty(Game.Exceptions());
    }

    static Scanner Pad(string name, Vector3 at, ElevatorDoorPuzzle door)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().isTrigger = true;
        // The object stays inactive while the Scanner is added and filled, and Unity holds back a
        // component's Awake and OnEnable until its object is active. The Scanner therefore starts
        // up only on activation, with every field already set.
        go.SetActive(false);
        Scanner pad = go.AddComponent<Scanner>();
        GameScenes.FillArt(pad);
        // The pad's own object is its trigger object, and its own transform is where its effects
        // go.
        pad.m_TriggerObject = go;
        pad.m_FXTransform = go.transform;
        pad.m_elevatorDoor = door;
        pad.m_light = new[] { GameScenes.Child(go, "Lamp").AddComponent<Light>() };
        // The colour-change renderer is the MeshRenderer of a placeholder child named Screen.
        pad.m_ColorChangeObject = new Renderer[] { GameScenes.Placeholder(GameScenes.Child(go, "Screen")).GetComponent<MeshRenderer>() };
        go.SetActive(true);
        return pad;
    }

    [Fact]
    public void EraseKeyButtonKillsItsKeyAndAOneShotMessageVolumeSendsOnceAndSavesThat()
    {
        BodyComponentNPC key = null;
        SendMessage_Generic sender = null;
        DoorScript door = null;
        Boot(() =>
        {
            key = CreatureScene.Creature("Key", new Vector3(20f, 0f, 0f));
            // The button is given the key creature's body as its target.
            Button<EraseKeyButton>("EraseKeyButton").m_keyBody = key;
            door = Block("Door", new Vector3(10f, 0f, -20f)).gameObject.AddComponent<DoorScript>();
            door.m_openTime = 0.1f;
            sender = new GameObject("MessageVolume").AddComponent<SendMessage_Generic>();
            sender.transform.position = new Vector3(0f, 0f, -20f);
            sender.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            sender.m_messageTarget = door.gameObject;
            // Entering the volume calls ToggleDoor on the door. With m_autoDisable set, it is only
            // meant to send once.
            sender.m_methodName = "ToggleDoor";
            sender.m_autoDisable = true;
        });
        Frob();
        // One frob of the erase button takes the key's health to 0.
        Assert.Equal(0, key.GetCurrentHealth());
        Assert.False(key.IsAliveAndWell());

        WorldManager.s_PlayerObject.transform.position = sender.transform.position;
        Game.Run(20);
        // The door at (10,0,-20) ends 2 units up after the player enters the volume.
        Assert.Equal(new Vector3(10f, 2f, -20f), door.transform.position);
        Assert.False(sender.m_canBeTriggered);
        WorldManager.s_PlayerObject.transform.position = Vector3.zero;
        Game.Run(3);
        WorldManager.s_PlayerObject.transform.position = sender.transform.position;
        // Entering a second time leaves the door where it was, so the message was not sent again.
        Game.Run(20);
        Assert.Equal(new Vector3(10f, 2f, -20f), door.transform.position);

        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        // The reload keeps the volume's used-up flag.
        Assert.False(sender.m_canBeTriggered);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>A destroyed gate wheel is no longer the player's frob target.</summary>
    [Fact]
    public void ADestroyedGateWheelIsNoLongerOfferedToThePlayerToFrob()
    {
        GateWheel wheel = null;
        Boot(() =>
        {
            wheel = Button<GateWheel>("GateWheel");
            wheel.m_Gate = Block("Gate", new Vector3(10f, 0f, 0f));
            wheel.m_GateTarget = Block("GateTarget", new Vector3(10f, 4f, 0f));
        });
        // The wheel, placed just ahead of the player, starts as the frob target.
        Assert.Same(wheel, WorldManager.s_PlayerBrain.GetFrobTarget());

        // Object.Destroy takes effect at the end of the frame, so frames are run before the target
        // is checked again.
        Object.Destroy(wheel.gameObject);
        Game.Run(3);
        Assert.Null(WorldManager.s_PlayerBrain.GetFrobTarget());
        Assert.Empty(Game.Exceptions());
    }
}
