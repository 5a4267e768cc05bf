/*
 * Static access point for the game's main components. Components register themselves by assigning
 * the underscore fields, as DeathManager and GameConfig do in Awake, and the static properties
 * read those fields back through gameManager. The first instance to be set persists across scene
 * loads, and any later instance destroys its GameObject in Awake. A static property returns null
 * until its component has registered.
 */
using UnityEngine;

using TabTale;

public class GameManager : GameView
{
    public PowerUps _powerUps;

    public GameConfig _gameConfig;

    public PlayerConfig _playerConfig;

    public DeathManager _deathManager;

    public GameStats _gameStats;

    public WorldManager _worldManager;

    public TrackBuilder _trackBuilder;

    public UserInterface _userInterface;

    public UISlideSystem _uISlideSystem;

    public BustedPanel _bustedPanel;

    public NpcBase _npcBase;

    public PlayerInput _playerInput;

    public CharacterSelectSystem _characterSelectSystem;

    public MainMenu _mainMenu;

    public SocialServicesLogin _loginSystem;

    public GAevents _gaevents;

    public string selectedPlayer = string.Empty;

    /// <summary>
    /// Whichever instance is set first, by Awake or by the lazy getter, is the one every static
    /// property uses.
    /// </summary>
    private static GameManager _gameManager = null;
    

    protected override void Awake()
    {
        base.Awake();

        // A second GameManager, for example one coming from a reloaded scene, removes its whole
        // GameObject, not just this component.
        if (_gameManager != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _gameManager = this;
            // Keeps the registered components' holder alive when scenes change.
            DontDestroyOnLoad(gameObject);
        }
    }

    public static GameManager gameManager
    {
        get
        {
            // Access before any GameManager has awoken creates an empty one. Its underscore fields
            // stay null until components register.
            if (_gameManager == null)
            {
                var gameManagerObject = new GameObject();
                gameManagerObject.AddComponent<GameManager>();
                gameManagerObject.name = "GameManager";
                _gameManager = gameManagerObject.GetComponent<GameManager>();
            }

            return _gameManager;
        }
    }

    public static PowerUps powerUps
    {
        get { return gameManager._powerUps; }
    }

    public static GameConfig gameConfig
    {
        get { return gameManager._gameConfig; }
    }

    public static PlayerConfig playerConfig
    {
        get { return gameManager._playerConfig; }
    }

    public static DeathManager deathManager
    {
        get { return gameManager._deathManager; }
    }

    public static GameStats gameStats
    {
        get { return gameManager._gameStats; }
    }

    public static WorldManager worldManager
    {
        get { return gameManager._worldManager; }
    }

    public static TrackBuilder trackBuilder
    {
        get { return gameManager._trackBuilder; }
    }

    public static UserInterface userInterface
    {
        get { return gameManager._userInterface; }
    }

    public static UISlideSystem uISlideSystem
    {
        get { return gameManager._uISlideSystem; }
    }

    public static BustedPanel bustedPanel
    {
        get { return gameManager._bustedPanel; }
    }

    public static NpcBase npcBase
    {
        get { return gameManager._npcBase; }
    }

    public static PlayerInput playerInputs
    {
        get { return gameManager._playerInput; }
    }

    public static CharacterSelectSystem characterSelectSystem
    {
        get { return gameManager._characterSelectSystem; }
    }

    public static MainMenu mainMenu
    {
        get { return gameManager._mainMenu; }
    }

    public static GAevents gaevents
    {
        get { return gameManager._gaevents; }
    }
}
