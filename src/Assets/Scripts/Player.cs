/*
 * Holds a combatant's stats and drives its turn on the hex board. It seeds three explorer floods
 * (movement, attack range and threat) from its position lowered by offset. Update walks
 * Trayectoria waypoint by waypoint, slowing near the last one and calling TriggerDamageActions on
 * arrival. That call either recomputes movement or, for an attack, hands cleanup to gameManager.
 * The atqSaf state picks the movement explorer in attack range with most capacity left and starts
 * its hex's trajectory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class Player : MonoBehaviour
{
    public int nivel = 1;
    public int vida = 35;
    public int atqDice =10;   
    public int defDice = 10;
  
    public int atqModifier =10;   
    public int defModifier = 5;  
    public float CapacidadDeMovimiento=3;
    public float CapacidadDeMovimientoCurrent;    
    public int initiative;
    public int initiativeModifier; 
    public int ordenTurno;  
    public float speedMax = 8;  
    public float speedMin = 5; 
    public float currentSpeed;  
    public float offset= 0.5f;

    public List<GameObject> Trayectoria = new List<GameObject>();
    /// <summary>
    /// Index of the waypoint being walked to; it starts at 1 and is reset to 1 by ResetMovement.
    /// </summary>
    public int contador =1;   

    /// <summary>
    /// Set true by ResetMovement; an Explorer ending with exactly zero capacity sets it false.
    /// </summary>
    public bool movementSafe;
    public bool canMov;
    public bool isMovng;
    /// <summary>
    /// Set when the hex underfoot costs more than the movement left; determinarMovimiento then
    /// zeroes movement instead of spawning.
    /// </summary>
    public bool cantScape;

    public float minDistance = 0.5f;
    public float minDistanceFinal = 0.3f;
    public float minDistanceSlow = 0.7f;

    public Rigidbody Explorer;
    public Rigidbody ExplorerDMG;
    public Rigidbody ExplorerAMENAZA;

    public int explorerCorrelativo;    
    public int explorerCorrelativoDMG;
    public int explorerAmenazaCorrelativo;

    public Vector3 Target;
    private Vector3 movement;
    public Rigidbody rb;
    public Vector3 distanceToTarget;  
    public float distToTarg;
    public GameObject[] Explorers;

    

    //EN COMBATE    

    public List<GameObject> ExplorersAtq = new List<GameObject>();
    /// <summary>
    /// 1 is written by ExplorerDMG.calculusAtackPositions; Update turns it into 2 once attack
    /// positions are gathered.
    /// </summary>
    public int atqSaf; 
    public bool OnQue;

    public gameManager gameManager;

    //Visual
    public Sprite[] PlayerImage;


    public HealthBar healthBar;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        CapacidadDeMovimientoCurrent = CapacidadDeMovimiento;
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>();
    }

    public void RollInitiative()
    {
        // Random.Range on ints excludes 21, giving a roll of 1 to 20 plus the modifier.
        initiative = Random.Range(1,21)+initiativeModifier;

    }

    public void determinarMovimiento(){                
        if(cantScape==false){
            if(canMov){
                SpawnExplorer();
            }       
        }else{            
            CapacidadDeMovimientoCurrent = 0;
        }  
    }
    public void SpawnExplorer(){
        // Lowered by offset to explorer height; Explorer raises its route line by the same offset
        // to reach the player.
        Component ExplorerInstance = Instantiate(Explorer,  new Vector3(transform.position.x,transform.position.y-offset,transform.position.z), transform.rotation);
        ExplorerInstance.transform.gameObject.GetComponent<Explorer>().CapacidadDeMovimiento = CapacidadDeMovimientoCurrent;
        ExplorerInstance.transform.gameObject.GetComponent<Explorer>().parent = gameObject;
        ExplorerInstance.transform.gameObject.GetComponent<Explorer>().fuente = gameObject;
        // Marks the root, the only explorer that gathers all explorers afterward.
        ExplorerInstance.transform.gameObject.GetComponent<Explorer>().patron = true;
    } 

    public void determinarProyectil(){  
        Component ExplorerInstance = Instantiate(ExplorerDMG,  new Vector3(transform.position.x,transform.position.y-offset,transform.position.z), transform.rotation);
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().CapacidadDeRangoAtaque = gameManager.alcance;
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().parent = gameObject;
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().fuente = gameObject;
        // ExplorerDMG has no Start, so Startt is called after its range is set.
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().Startt();        
    }

    public void SpawnExplorerAMENAZA(int rango){        
        Component ExplorerInstance = Instantiate(ExplorerAMENAZA,  new Vector3(transform.position.x,transform.position.y-offset,transform.position.z), transform.rotation);
        // Threat reach is movement plus attack range. Example: 3 + 2 seeds a root with 5.
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().CapacidadDeMovimiento = CapacidadDeMovimientoCurrent + rango;
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().parent = gameObject;
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().fuente = gameObject;
        ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().patron = true;
    } 

    public void Update(){
        
        if(isMovng){                         
            if(contador<Trayectoria.Count){
            Target = Trayectoria[contador].transform.position;
            distanceToTarget = Target-transform.position;          
            distToTarg = distanceToTarget.magnitude;                        
            // Drops to speedMin only near the final waypoint.
            if(distToTarg<=minDistanceSlow & contador==Trayectoria.Count-1){
                currentSpeed = speedMin;
            } 
            // Snaps to the waypoint's XZ and advances; at the last waypoint, the tighter
            // minDistanceFinal decides arrival.
            if (distToTarg<=minDistance){            
                transform.position = new Vector3(Target.x, transform.position.y, Target.z);
                if(contador<Trayectoria.Count-1){
                    contador+=1;
                }
                if(contador==Trayectoria.Count-1 & distToTarg<=minDistanceFinal){
                    TriggerDamageActions();
                }
            } 
            }

            // On a one-entry route, contador (1) already equals Count, so the loop above is
            // skipped. For an attack this branch snaps onto Explorers[0] instead, using whatever
            // distToTarg was stored earlier.
            if(Trayectoria!=null && gameManager.accion==1 & Trayectoria.Count==1&contador==Trayectoria.Count & distToTarg<=minDistanceFinal & distToTarg<=minDistance){                
                transform.position = new Vector3(Explorers[0].transform.position.x, transform.position.y, Explorers[0].transform.position.z);                
                TriggerDamageActions();
            }
            // Steers in the XZ plane only, at currentSpeed units per second.
            movement.Set(Target.x-transform.position.x, 0f, Target.z-transform.position.z);
            movement = movement.normalized*currentSpeed*Time.deltaTime;
            transform.position += movement; 
        }      
        

        if(atqSaf ==1 ){            
            atqSaf = 2;            
            // Collects every movement explorer that overlaps a damage explorer.
            Explorers = GameObject.FindGameObjectsWithTag("Explorer");
            foreach(GameObject explorer in Explorers){
                if(explorer.GetComponent<Explorer>().posicionDeAtaque){
                    ExplorersAtq.Add(explorer);
                }
            }

            // Sorts by remaining movement, descending. Example: capacities 2, 0 and 1 become 2, 1,
            // 0, so index 0 is the attack spot cheapest to reach.
            ExplorersAtq.Sort((a, b) => b.GetComponent<Explorer>().CapacidadDeMovimiento.CompareTo(a.GetComponent<Explorer>().CapacidadDeMovimiento));
            
            if(ExplorersAtq.Count > 0){   
                ExplorersAtq[0].GetComponent<Explorer>().HexBase.GetComponent<HexBase>().SetTrayectory();
                ExplorersAtq[0].GetComponent<Explorer>().IsFiring = true;
            }            
        }


        if(OnQue&atqSaf==2&ExplorersAtq.Count>0){              
            OnQue = false; 
            // Uses the player marked by gameManager.counter, not necessarily this one.
            gameManager.Players[gameManager.counter].ExplorersAtq[0].GetComponent<Explorer>().HexBase.GetComponent<HexBase>().SetMovement();
        }
    }    

    public void TriggerDamageActions(){        
        // accion 0 means a plain move: rebuild explorers and, if movement remains, spread again.
        if(gameManager.accion==0){
            ResetMovement();                       
        } 
        
        if(gameManager.accion==1){       
            // For an attack, roll facing, stop movement, clear both explorer kinds and the action
            // state, respawn a single explorer, then start the attack animations.
            gameManager.FacingRoll();            
            isMovng=false;
            canMov = false;       
            gameManager.DestroyExplorersDMG();
            gameManager.DestroyExplorersAmenaza();
            gameManager.posar2 = null;            
            gameManager.accion=0;
            gameManager.alcance=0; 
            gameManager.clearTable();   
            gameManager.RemoveExplorers();            
            gameManager.SpawnSingleExplorer();            
            gameManager.jugable = false;    
            gameManager.AtqAnimationscall();  
        } 
    } 
    public void ResetMovement(){        
        isMovng=false;          
        gameManager.RemoveExplorers();
        
        gameManager.SpawnSingleExplorer();
        gameManager.clearTable();
        // Back to 1 so the next route begins at its first waypoint after entry 0.
        contador=1;   
            
        // Only spreads again while movement points remain.
        if(CapacidadDeMovimientoCurrent >0){
            movementSafe = true;
            determinarMovimiento();
        }
    }    

    public void OnTriggerStay(Collider other) {        
        if(other.tag == "HexBase"){ 
            // A hex whose cost exceeds the remaining movement traps the player.
            if(other.gameObject.GetComponent<HexBase>().puntosMovimiento>CapacidadDeMovimientoCurrent){           
                cantScape = true;
            }
        }  
    }
}
