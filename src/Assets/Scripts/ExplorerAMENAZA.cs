/*
 * Runs the same six-way flood as Explorer, but marks the area a player threatens.
 * Player.SpawnExplorerAMENAZA seeds the root with current movement plus an extra range. Each
 * active explorer spreads after a delay, paying wall costs through pivot, and numbers its children
 * from the player's explorerAmenazaCorrelativo. Overlapping explorers keep only the one with most
 * capacity left. Unlike Explorer, other players do not stop it, and it draws no route lines, only
 * red debug lines to the parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ExplorerAMENAZA : MonoBehaviour
{
    public bool patron;
    public bool spawnSafe;
    public float detExplorersTimer = 0.1f;
    public GameObject[] ExplorersAMENAZA;

    public GameObject parent; 
    public GameObject fuente; 
    public GameObject HexBase;
    /// <summary>
    /// Spawn number from the player's explorerAmenazaCorrelativo; on equal capacity the lower
    /// number survives an overlap.
    /// </summary>
    public int correlativo;
    public int contadorAux = -1;
    /// <summary>
    /// Remaining reach; for the root this is movement plus attack range.
    /// </summary>
    public float CapacidadDeMovimiento;
    public List<GameObject> Trayectoria = new List<GameObject>();
    public float timerMovimiento= 0.1f; 
    public float timerAutodestruccion= 0.02f; 
    public float degreeOffset = 30;    
    public Rigidbody ExplorerrAMENAZA;  
    public bool activar;
    public LayerMask targetLayer;
    /// <summary>
    /// Wall cost the parent found by raycast in this child's direction.
    /// </summary>
    public float pivot;
    public GameObject wall;


    public GameObject desMarcar;
    public gameManager gameManager;

    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>();
        Invoke("determinarMovimiento", timerMovimiento);  
        Invoke("Autodestruccion", timerAutodestruccion);  
        // pivot is already set by the parent when Start runs. Example: 3 with a pivot of 1 leaves
        // 2.
        CapacidadDeMovimiento = CapacidadDeMovimiento-pivot;
        if(CapacidadDeMovimiento<0){
            Destroy(gameObject);
        }
    }

    void Update()
    {
        
        if(parent!=null){            
            Debug.DrawLine(parent.transform.position , transform.position, Color.red);
        }                  
    }

    public void determinarMovimiento(){
        // Needs at least one point and a HexBase contact; 0.5 spawns nothing.
        if(CapacidadDeMovimiento>=1 & activar){
            spawnSafe = true;
            for(int i = 0 ; i < 6; i++){                                        
            Rigidbody ExplorerInstance = Instantiate(ExplorerrAMENAZA, transform.position, transform.rotation);                
                //Añadiendo rango inicial de spawn                                       
                float angle = i * Mathf.PI * 2f / 6.0f +  Mathf.PI*degreeOffset/180;  
                // Same layout as Explorer: with the default offset, children sit at 30°, 90° …
                // 330°, each gameManager.radius away.
                ExplorerInstance.transform.position +=  new Vector3(gameManager.radius * Mathf.Cos(angle), 0f, gameManager.radius * Mathf.Sin(angle));            
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().parent = gameObject;
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().fuente = fuente;
                // Incremented before assignment, so each child's number is higher than every
                // earlier one.
                fuente.GetComponent<Player>().explorerAmenazaCorrelativo +=1;
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().correlativo = fuente.GetComponent<Player>().explorerAmenazaCorrelativo;            
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().Trayectoria.Add(gameObject);
                
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().activar = false;  
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().patron = false;              
                // The first hit on targetLayer at any distance decides the child's wall and pivot
                // cost.
                Ray ray = new Ray(transform.position, (ExplorerInstance.transform.position-transform.position).normalized); 
                Debug.DrawLine(ExplorerInstance.transform.position , transform.position, Color.blue);  

                RaycastHit hit;

                        if(Physics.Raycast(ray, out hit,  Mathf.Infinity,targetLayer))
                        {
                            if(ExplorerInstance!=null&ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>()!=null&hit.collider.gameObject.GetComponent<ParedHexHijo>()!=null){
                                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().wall = hit.transform.gameObject;
                                ExplorerInstance.transform.gameObject.GetComponent<ExplorerAMENAZA>().pivot = hit.collider.gameObject.GetComponent<ParedHexHijo>().puntosMovimientoPromedio;
                            }                    
                        } 
            }            
        }
        //Autodestruction si no maneja impulso

        if(CapacidadDeMovimiento<0){
            Destroy(gameObject);
        }
        // Leaves the root with a single entry, which the next check needs.
        Trayectoria.Add(gameObject);
        if(patron &Trayectoria.Count ==1 & spawnSafe){
            // Only the root gathers all ExplorerAMENAZA-tagged objects after detExplorersTimer.
            Invoke("DeterminarExploradores", detExplorersTimer);
        }
    }
    
    public void DeterminarExploradores()
    {                 
        ExplorersAMENAZA = GameObject.FindGameObjectsWithTag("ExplorerAMENAZA"); 
    }

    public void Autodestruccion(){
        // No HexBase contact within timerAutodestruccion means the explorer is off the board.
        if(!activar){
            Destroy(gameObject);
        }
    }

    public void OnTriggerStay(Collider other) {        
        // There is no Player check here, so threat spreads through occupied hexes.
        if(other.tag == "HexBase"){             
            activar = true;
            this.HexBase = other.gameObject;
        }  

        if(other.tag == "ExplorerAMENAZA"){
            // Both sides run this, so one survives. Example: 4 against 3 keeps the 4; at 4 against
            // 4, correlativo 7 outlives 12.
            if(other.GetComponent<ExplorerAMENAZA>().CapacidadDeMovimiento<CapacidadDeMovimiento){
                Destroy(other.gameObject);
            }
            if((other.GetComponent<ExplorerAMENAZA>().CapacidadDeMovimiento==CapacidadDeMovimiento)&(other.GetComponent<ExplorerAMENAZA>().correlativo>correlativo)){                
                Destroy(other.gameObject);
            }
        }
    }
}
