using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs turn order, mouse input for moving and attacking, dice rolls and damage. counter indexes
/// the active entry in Players.
/// </summary>
public class gameManager : MonoBehaviour
{
    public List<Player> Players = new List<Player>();
    public float gameStartTimer = 0.5f;
    public int counter;
    public float radius = 1.75f;
    public GameObject[] HexagonosBase;
    public GameObject[] FireLine;
    public int contadorDeHexagonos;
    public LayerMask ignoreLayer;
    public float radiusDice = 5f;
    public float radiusDiceObj = 2.5f;
    public bool jugable = true;
    public GameObject posar;
    public GameObject posar2;
    public GameObject[] ExploradoresActivos;
    public GameObject[] exploradores;
    public int accion; // 0 mover, 1 atacar
    public string accioName;
    public int nivel;
    public int alcance;
    public int correlativoHabilidades;
    public int correlativoHabilidadesAmenaza;
    public GameObject[] Explorers;
    public GameObject[] ExplorersDMG;
    public GameObject[] ExplorersAMENAZA;
    public GameObject desmarcador;
    public Animator semiTrnspPanel;
    public float atqAnimationsTimer = 1.7f;
    public float hideTimer = 2f;
    public float hideTimerResetTurn = 1f;
    public Animator atq;
    public Animator def;
    public Rigidbody tenFacesDice;
    public float diceAng;
    public float skillTiperUp = 0.1f;
    public float diceOffset = 10f;
    public Animator skillPanell;
    public Animator damageNumbers;
    public TextMeshProUGUI damageText;
    public TextMeshProUGUI diceAtq;
    public TextMeshProUGUI sword;
    public TextMeshProUGUI diceDef;
    public TextMeshProUGUI shield;
    public Rigidbody currentAtqDice;
    public Rigidbody currentDefDice;
    public int atqDiceRoll;
    public int defDiceRoll;
    public int dmgTempCalculus;
    public Image atqImage;
    public Image defImage;
    public Player playerDef;
    public Transform b1;
    public Transform b2;
    public GameObject selector;
    public Animator endgameScreen;
    public GameObject win;
    public GameObject lose;
    public Player player;
    public Player mob;

    // Start is called before the first frame update
    void Start()
    {
        //Buscar todos los hexagonos de terreno
        HexagonosBase = GameObject.FindGameObjectsWithTag("HexBase");
        //Asignarle un numero correlativo a cada hexagono de terreno
        foreach (GameObject hexagono in HexagonosBase)
        {
            // Numbers follow FindGameObjectsWithTag order, giving each hex a unique value 0..N-1.
            // ParedHexHijo compares these to pick which overlapping wall survives.
            hexagono.GetComponent<HexBase>().correlativo = contadorDeHexagonos;
            contadorDeHexagonos++;
        }


        //Buscar todos los hexagonos de campo ALLIES
        foreach (GameObject unidad in GameObject.FindGameObjectsWithTag("Player"))
        {
            Player jugador = unidad.GetComponent<Player>();
            // Objects tagged Player that lack a Player component are skipped.
            if (jugador != null)
            {
                Players.Add(jugador);
            }
        }


        //Aplicar iniciativa aleatoria
        foreach (Player person in Players)
        {
            person.RollInitiative();
        }

        //Ordenar numéricamente las unidades por la iniciativa
        Players.Sort((a, b) => b.initiative.CompareTo(a.initiative));


        //Invocar método para comenzar el turno
        Invoke("ActivarTurno", gameStartTimer);
    }
    public void ActivarTurno()
    {
        // Both player and mob must be alive; otherwise no turn starts and only the end screen is
        // raised.
        if (player.vida > 0 & mob.vida > 0)
        {
            jugable = true;//Habilitar que se pueda seleccionar hexagonos, pasar el turno o atacar
            skillPanell.SetTrigger("Up");
            selector.SetActive(false);
            accioName = null;
            //Restablece el movimiento del personaje del turno actual
            Players[counter].CapacidadDeMovimientoCurrent = Players[counter].CapacidadDeMovimiento;
            Players[counter].canMov = true;//Inicia la habilidad de mover al personaje de su turno
            Players[counter].movementSafe = false;
            Players[counter].cantScape = false;
            nivel = Players[counter].nivel;

            Players[counter].determinarMovimiento();//Iniciar el método para mover
        }

        // A dead player hides win, leaving lose visible. If both are dead, both are hidden.
        if (player.vida <= 0)
        {
            endgameScreen.SetTrigger("Show");
            win.SetActive(false);
        }
        if (mob.vida <= 0)
        {
            endgameScreen.SetTrigger("Show");
            lose.SetActive(false);
        }

    }
    public void AtqAnimationscall()
    {
        // Chain: AtqAnimations after atqAnimationsTimer, HideAtqAnimations after hideTimer, then
        // PassTurn after hideTimerResetTurn. The defaults total 4.7 s.
        Invoke("AtqAnimations", atqAnimationsTimer);
    }
    public void AtqAnimations()
    {
        // PlayerImage needs at least three sprites: index 1 for the attacker, 2 for the defender.
        atqImage.sprite = Players[counter].PlayerImage[1];
        defImage.sprite = playerDef.PlayerImage[2];

        semiTrnspPanel.gameObject.SetActive(true);
        semiTrnspPanel.SetTrigger("vis");
        atq.SetTrigger("Show");
        def.SetTrigger("Show");
        skillPanell.SetTrigger("Down");
        damageNumbers.gameObject.SetActive(true);
        damageNumbers.SetTrigger("Show");
        // dmgTempCalculus and both rolls come from FacingRoll, which must run first.
        damageText.text = dmgTempCalculus.ToString();

        Invoke("HideAtqAnimations", hideTimer);

        diceAtq.text = atqDiceRoll.ToString();
        sword.text = Players[counter].atqModifier.ToString();
        diceDef.text = defDiceRoll.ToString();
        shield.text = playerDef.defModifier.ToString();
    }
    public void HideAtqAnimations()
    {
        semiTrnspPanel.SetTrigger("inv");
        atq.SetTrigger("Hide");
        def.SetTrigger("Hide");
        damageNumbers.SetTrigger("Hide");
        Invoke("PassTurn", hideTimerResetTurn);
        // vida was already reduced in FacingRoll; these calls only start the bar's animation.
        playerDef.healthBar.StartLifeDiscount2();
        playerDef.healthBar.StartLifeDiscountCall();
    }
    // Update is called once per frame
    public void Update()
    {
        if (accion == 0) //MOVER
        {
            //Selecciona la trayectoria y el objetivo para moverse usando explorers
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                // ~ignoreLayer hits every layer except the ignored ones.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, ~ignoreLayer))
                {
                    if (hit.collider.gameObject.GetComponent<HexBase>() != null)
                    {
                        hit.collider.gameObject.GetComponent<HexBase>().SetMovement();
                    }
                }
            }

            // Runs every frame, independent of clicks, to preview the hovered path.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit2, Mathf.Infinity, ~ignoreLayer))
            {
                if (hit2.collider.gameObject.GetComponent<HexBase>() != null)
                {
                    posar = hit2.collider.gameObject;  //Guarda el hexagono actual que esta siendo señalado

                    if (posar2 == null)
                    {
                        posar2 = posar; //si es el primer hexagono seleccionado lo iguala al anterior para usarlo luego
                    }

                    // On the frame the hover changes, the new path is marked here and then cleared
                    // below. It is marked again on the next frame, when posar equals posar2.
                    hit2.collider.gameObject.GetComponent<HexBase>().SetTrayectory();

                    if (posar != posar2 && posar2.GetComponent<HexBase>() != null & !Players[counter].isMovng) //Selecciona todos los hexes de la lista anterior y los deselecciona
                    {
                        ExploradoresActivos = GameObject.FindGameObjectsWithTag("Explorer");
                        foreach (GameObject explorador in ExploradoresActivos)
                        {
                            explorador.GetComponent<Explorer>().posado = false;
                        }
                        posar2 = posar; //iguala al actual para que sea el anterior del proximo frame
                    }
                }
            }
        }

        if (accion == 1) //ATACAR
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit3, Mathf.Infinity, ~ignoreLayer))
            {
                // Only other Players can be targets; the active one is excluded.
                if (hit3.collider.gameObject.GetComponent<Player>() != null & hit3.collider.gameObject != Players[counter].gameObject)
                {
                 
                    posar = hit3.collider.gameObject;  //Guarda el hexagono actual que esta siendo señalado

                    if (posar2 == null)
                    {
                        posar2 = posar; //si es el primer hexagono seleccionado lo iguala al anterior para usarlo luego
                        hit3.collider.gameObject.GetComponent<Player>().determinarProyectil(); //Seleccionar jugador de ejemplo
                    }

                    // determinarProyectil runs only when a new target is hovered, not every frame.
                    if (posar2 != posar)
                    {
                        hit3.collider.gameObject.GetComponent<Player>().determinarProyectil(); //Seleccionar jugador de ejemplo
                        posar2 = posar; //iguala al actual para que sea el anterior del proximo frame
                    }
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, ~ignoreLayer))
                {
                    // A click counts only on the target currently hovered, posar.
                    if (hit.collider.gameObject.GetComponent<Player>() != null & hit.collider.gameObject == posar)
                    {
                        if (Players[counter].ExplorersAtq.Count > 0)
                        {
                            playerDef = posar.GetComponent<Player>(); //Define quien es el defensor (para meter a quien atacaste) UwU

                            // atqSaf 2 with attack explorers present moves the player through the
                            // first explorer's hex instead of attacking.
                            if (Players[counter].atqSaf == 2)
                            {
                                Players[counter].ExplorersAtq[0].GetComponent<Explorer>().HexBase.GetComponent<HexBase>().SetMovement(); //Si solo se pasa un hexágono de terreno corrige el bug de no poder mover
                            }
                        }

                        if (Players[counter].atqSaf != 2)
                        {
                            playerDef = posar.GetComponent<Player>(); //Define quien es el defensor (para meter a quien atacaste) UwU
                            Players[counter].OnQue = true;   //Ataca
                        }
                    }
                }
            }
        }
    }

    public void RemoveExplorers()
    {
        exploradores = GameObject.FindGameObjectsWithTag("Explorer");
        foreach (GameObject explorador in exploradores)
        {
            // Destroy takes effect at the end of the frame, so tag searches later in the same
            // frame still find these.
            Destroy(explorador);
        }
    }
    public void SpawnSingleExplorer()
    {
        // Only spawns when no movement capacity remains.
        if (Players[counter].CapacidadDeMovimientoCurrent == 0)
        {
            Players[counter].SpawnExplorer();
        }
    }
    public void PassTurnButton()
    {
        // Presses are ignored while jugable is false.
        if (jugable)
        {
            PassTurn();
        }
    }
    public void PassTurn()
    {
        RemoveExplorers();//destruye exploradores para cambio de turno
        clearTable();
        damageNumbers.gameObject.SetActive(false);
        semiTrnspPanel.gameObject.SetActive(false);
        // Sends Down only in the Up state, so a trigger is not left pending on the Animator.
        if (skillPanell.GetCurrentAnimatorStateInfo(0).IsName("Skill Panel Up"))
        {
            skillPanell.SetTrigger("Down");
        }
        posar2 = null;
        // Resets the outgoing player before counter moves on; after the increment,
        // Players[counter] is the next one.
        Players[counter].canMov = false;
        Players[counter].Trayectoria = null;
        Players[counter].explorerCorrelativo = 0;
        Players[counter].atqSaf = 0;
        Players[counter].contador = 1;
        accion = 0;
        nivel = 0;
        alcance = 0;
        // Wraps around, e.g. with 3 players: 0, 1, 2, 0.
        if (counter < Players.Count - 1)
        {
            counter += 1;
        }
        else
        {
            counter = 0;
        }
        // The next turn starts immediately, with no delay.
        ActivarTurno();
    }
    //Llamar este método al terminar el movimiento (reseteo jugable = false;flag para que no se pueda usar nada, pasa a ser posible al activar el turno nuevamente)
    public void clearTable()
    {
        destroyFireLines();
        //Resetea el color de todos los hexagonos del terreno a como estaba inicialmente
        foreach (GameObject hexagono in HexagonosBase)
        {
            hexagono.GetComponent<HexBase>().hexUI.GetComponent<Renderer>().material =
            hexagono.GetComponent<HexBase>().material[0];
            // Clearing playerOver lets any explorer mark the hex again (see HexBase
            // OnTriggerStay).
            hexagono.GetComponent<HexBase>().playerOver = null;
            hexagono.GetComponent<HexBase>().hostil = false;
        }
    }
    public void destroyFireLines()
    {
        FireLine = GameObject.FindGameObjectsWithTag("fireLine");
        foreach (GameObject linea in FireLine)
        {
            Destroy(linea);
        }
    }

    public void UnseeExplorers() //to set all explorers seen tag to false (visual effect)
    {
        Explorers = GameObject.FindGameObjectsWithTag("Explorer");
        foreach (GameObject explorador in Explorers)
        {
            explorador.GetComponent<Explorer>().posado = false;
        }
    }
    public void DestroyExplorersAmenaza()
    {
        ExplorersAMENAZA = GameObject.FindGameObjectsWithTag("ExplorerAMENAZA");
        foreach (GameObject explorador in ExplorersAMENAZA)
        {
            // HexBase drops hostil on contact with a desMarcar-tagged object. The desmarcador left
            // at each threat explorer's spot does that only if its prefab carries that tag.
            Instantiate(desmarcador, explorador.transform.position, explorador.transform.rotation);
            Destroy(explorador);
        }
    }
    public void DestroyExplorersDMG()
    {
        ExplorersDMG = GameObject.FindGameObjectsWithTag("ExplorerDMG");
        foreach (GameObject explorador in ExplorersDMG)
        {
            Destroy(explorador);
        }

        Explorers = GameObject.FindGameObjectsWithTag("Explorer");
        foreach (GameObject explorador in Explorers)
        {
            explorador.GetComponent<Explorer>().posicionDeAtaque = false;
        }
        Players[counter].Explorers = null;
        Players[counter].atqSaf = 0;
        // A fresh empty list, not null, so the Count check in Update stays valid.
        Players[counter].ExplorersAtq = new List<GameObject>();
    }

    //marca el explorador que se usará para realizar acciones
    public void Accion(string skill)
    {
        // Clears markers from any earlier skill before the new one applies.
        DestroyExplorersDMG();
        DestroyExplorersAmenaza();
        posar2 = null;
        UnseeExplorers();
        // Clicking the same skill twice returns to move mode.
        if (skill == accioName) //if the last skill clicked is the same one as this time, reset to move mode
        {
            accion = 0;
            alcance = 0;
            selector.SetActive(false);
            accioName = null;
            destroyFireLines();
        }
        else
        {
            accioName = skill; //set to this skill for future use
            // An unknown skill name still becomes accioName but leaves accion and alcance
            // unchanged.
            if (skill == "Daga")
            {
                accion = 1;
                alcance = 1;
                selector.SetActive(true);
                selector.transform.position = b1.position;
                Players[counter].SpawnExplorerAMENAZA(alcance);
            }
            if (skill == "bow")
            {
                accion = 1;
                alcance = 3;
                selector.SetActive(true);
                selector.transform.position = b2.position;
                Players[counter].SpawnExplorerAMENAZA(alcance);
            }
        }
    }

    public void FacingRoll() 
    {
        // The int Range excludes its max, giving 1..atqDice inclusive, e.g. 1..10 for a ten-face
        // die.
        atqDiceRoll = Random.Range(1, Players[counter].atqDice + 1);

        // Whole degrees 0..359, converted to radians for Cos and Sin.
        diceAng = Random.Range(0, 360) * Mathf.Deg2Rad;
        // Only ten-face dice assign a prefab here; other sizes reuse whatever currentAtqDice
        // already holds.
        if (Players[counter].atqDice == 10)
        {
            currentAtqDice = tenFacesDice;
        }
        Rigidbody dadoAtq = Instantiate(currentAtqDice, transform.position, transform.rotation);
        // Placed on a circle of radiusDice around this object and raised by diceOffset.
        dadoAtq.transform.position += new Vector3(radiusDice * Mathf.Cos(diceAng), 0, radiusDice * Mathf.Sin(diceAng)) + new Vector3(0, diceOffset, 0); 
        // Stored zero-based to index targetRotation.
        dadoAtq.GetComponent<diceTenFaces>().diceRoll = atqDiceRoll - 1;
        dadoAtq.GetComponent<Renderer>().material = dadoAtq.GetComponent<diceTenFaces>().material[0];

        defDiceRoll = Random.Range(1, playerDef.defDice + 1);

        diceAng = Random.Range(0, 360) * Mathf.Deg2Rad;
        if (playerDef.defDice == 10)
        {
            currentDefDice = tenFacesDice;
        }
        Component dadoDef = Instantiate(currentDefDice, transform.position, transform.rotation);
        dadoDef.transform.position += new Vector3(radiusDice * Mathf.Cos(diceAng), 0, radiusDice * Mathf.Sin(diceAng)) + new Vector3(0, diceOffset, 0);
        dadoDef.GetComponent<diceTenFaces>().diceRoll = defDiceRoll - 1;
        dadoDef.GetComponent<Renderer>().material = dadoAtq.GetComponent<diceTenFaces>().material[1];


        //oyenuuuuu el calculo de daño solo se ve en el panel de números sobre el destinatario del ataque
        dmgTempCalculus = Players[counter].nivel * atqDiceRoll + Players[counter].atqModifier - (playerDef.nivel * defDiceRoll + playerDef.defModifier);
        // Clamped so a strong defence never heals. vida may still drop below zero, which
        // ActivarTurno treats as dead.
        if (dmgTempCalculus < 0)
        {
            dmgTempCalculus = 0;
        }
        playerDef.vida -= dmgTempCalculus;
    }

    public void OnApplicationQQuit()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    public void Retry()
    {
        // Reloads the active scene, so all state returns to its initial values.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
