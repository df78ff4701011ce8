/*
 * Sets up the hexagon game board. Init fixes a 100×100 grid, builds it through MapGenerator and
 * attaches a Controller. It then creates the Player, pushes its HP, food and score to the UI, and
 * switches the lobby music to game music. InitComponents seeds a fixed tutorial layout around the
 * centre cell and starts a TutorialEngine, and the tutorial source and target getters return cells
 * from that layout.
 */
using Assets.Scripts.Framework.Services.AudioService;
using Dictionary = Assets.Scripts.Framework.Services.AudioService.Dictionary;
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour
{
	public int size;
	public int numberOfType = 3; //je nombre de type d'hexagones

	public int columnSize;
	public int rowSize;
	public int score;

	private Controller _controller;
	public Player player;

	private List<List<HexagonComponent>> hexagonObjects = new List<List<HexagonComponent>> ();

	private TutorialEngine engine;

	public void Init()
	{
		// These values replace whatever the inspector held, so the grid is always 100×100 after
		// Init.
		size = 8;
		rowSize= 100;
		columnSize = 100;
		InitComponents ();
		EnableControls ();
		player = new Player ();
		UIManager.Instance().HP.Set(getPlayer().getHp(), false);
		UIManager.Instance().Food.Set(getPlayer().getFood(),false);
		UIManager.Instance().Score.Set(getPlayer().getScore(),false);
		AudioProvider.Instance.CancelEffect(Dictionary.Effect.LOBBY_MUSIC);
		AudioProvider.Instance.PlayEffect(Dictionary.Effect.GAME_MUSIC, true);
	}

	public List<List<HexagonComponent>> getHexagonObjects()
	{
		return hexagonObjects;
	}

	public Player getPlayer()
	{
		return player;
	}

	public TutorialEngine getTuturialEngine()
	{
		return engine;
	}

	public void InitComponents ()
	{
		MapGenerator generator = new MapGenerator();
		hexagonObjects = generator.generate (rowSize, columnSize, this);

		int middleRow = rowSize / 2;
		int middleColumn = columnSize / 2;

		// The centre cell is [50][50] for the 100×100 grid.
		hexagonObjects[middleRow][middleColumn].getHexagon().setType (HexagonType.White);
		hexagonObjects[middleRow][middleColumn].getHexagon().setComponents();


		List<HexagonComponent> n = hexagonObjects[middleRow][middleColumn].getNeighbors(this);
		for (int i = 0; i < n.Count; i++)
		{
			// Random.Range with ints excludes its maximum, so the types are 0 to 2; this uses the
			// literal 3 rather than numberOfType.
			n[i].getHexagon().setType((HexagonType)Random.Range(0, 3));
			n[i].getHexagon().setComponents();
		}

		List<HexagonComponent> n2 = hexagonObjects[middleRow][middleColumn].getSecondNeighbors(this);
		for (int i = 0; i < n2.Count; i++)
		{
			n2[i].getHexagon().setType((HexagonType)Random.Range(0, 3));
			n2[i].getHexagon().setComponents();
		}

		// These are written after the random rings, so the two cells left of the centre end up Red
		// whatever type the rings gave them.
		hexagonObjects[middleRow][middleColumn-1].getHexagon().setType(HexagonType.Red);
		hexagonObjects[middleRow][middleColumn-1].getHexagon().setComponents();

		hexagonObjects[middleRow][middleColumn-2].getHexagon().setType(HexagonType.Red);
		hexagonObjects[middleRow][middleColumn-2].getHexagon().setComponents();

		// The cell three columns left of the centre loses its components and gets a new Enemy1
		// hexagon; getTutorialTarget returns this cell.
		hexagonObjects[middleRow][middleColumn-3].deleteComponents();

		hexagonObjects[middleRow][middleColumn-3].setHexagon (Hexagon.NewHexagon(HexagonType.Enemy1, hexagonObjects[middleRow][middleColumn-3].transform));
		hexagonObjects[middleRow][middleColumn-3].getHexagon().setComponents();

		// The tutorial panel shows only while the stored flag is 0, and the flag is set to 1
		// straight away, so later boards skip the panel; the TutorialEngine still starts every
		// time.
		if (PlayerPrefs.GetInt (PreferencesKeys.TUTORIAL.ToString (), 0) == 0) {
			UIManager.Instance().ShowTutorial ();
			PlayerPrefs.SetInt (PreferencesKeys.TUTORIAL.ToString (), 1);
		}

		engine = Instantiate (Game.Instance ().engine);
		engine.startTutorial ();
	}

	public HexagonComponent getTutorialSource (){
		return hexagonObjects[rowSize/2][columnSize/2];
	}

	public HexagonComponent getTutorialTarget (){
		return hexagonObjects[rowSize/2][columnSize/2 -3];
	}

	public void fillHexagons ()
	{
		for (int r = 0; r < hexagonObjects.Count; r++) {
			for (int c = 0; c < hexagonObjects[r].Count; c++) {
				if (hexagonObjects [r] [c].getHexagon () == null) {
					// Only empty cells are filled, each with a random type from 0 to numberOfType
					// − 1.
					hexagonObjects [r] [c].setHexagon (Hexagon.NewHexagon ((HexagonType)Random.Range (0, numberOfType), hexagonObjects [r] [c].transform));
				}
			}
		}


	}
	
	public void EnableControls()
	{
		// A second call while a Controller exists does nothing, so the component is never added
		// twice.
		if (_controller == null) {
		
			_controller = gameObject.AddComponent<Controller> ();
			_controller.Init (this);
		}
	}

	public void DisableControls()
	{
		if (_controller != null) {
			Destroy (_controller);
			_controller = null;
		}
	}


	public Controller getController()
	{
		return _controller;	
	}

}
