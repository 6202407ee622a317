/*
 * Floods outward from a player to find every hex within attack range. Player.determinarProyectil
 * seeds a root with gameManager.alcance and calls Startt directly. A damage explorer spreads the
 * moment it first touches a HexBase, giving each of six children one less range. A child whose ray
 * first meets a ParedHexHijo with obstacleType 1 is removed. Explorer instances overlapping these
 * mark posicionDeAtaque, and each one reaching zero range schedules calculusAtackPositions, which
 * lets Player.Update choose where to attack from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ExplorerDMG : MonoBehaviour
{
    public bool patron;
    public bool spawnSafe;
    public float detExplorersTimer = 0.1f;
    public GameObject[] ExplorersDMG;

    public GameObject parent; 
    public GameObject fuente; 
    public GameObject HexBase;
    public int correlativo;
    public int contadorAux = -1;
    /// <summary>
    /// Range steps left; each generation is one lower than its parent.
    /// </summary>
    public float CapacidadDeRangoAtaque;
    public List<GameObject> Trayectoria = new List<GameObject>();
    public float timerMovimiento= 0.1f; 
    public float timerAtqCalculus= 0.1f; 
    public float timerAutodestruccion= 0.2f;   
    public float degreeOffset = 30;    
    public Rigidbody ExplorerrDMG;  
    public bool activar;
    public LayerMask targetLayer;
    public float pivot;
    public GameObject wall;
    public GameObject desMarcar;

    public LineRenderer line;
    public bool posado;

    public gameManager gameManager;
    
    /// <summary>
    /// Unity never calls this method itself. It must follow the CapacidadDeRangoAtaque assignment
    /// because it reads that value, and it fills gameManager, which determinarMovimiento needs for
    /// radius.
    /// </summary>
    public void Startt()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>();
        Invoke("Autodestruccion", timerAutodestruccion);  
        if(CapacidadDeRangoAtaque<0){
            Destroy(gameObject);
        }        
        // An explorer at zero is the edge of reach. Example: alcance 2 gives the root 2, children
        // 1 and grandchildren 0, and every grandchild that survives schedules the call.
        if(CapacidadDeRangoAtaque==0){
            Invoke("calculusAtackPositions", timerAtqCalculus);  
        }
    }

    public void calculusAtackPositions(){
        // Writes to the player at gameManager.counter, not to fuente.
        gameManager.Players[gameManager.counter].atqSaf = 1;
    }

    void Update()
    {
        
        if(parent!=null){            
            Debug.DrawLine(parent.transform.position , transform.position, Color.yellow);
        }                  
    }

    public void determinarMovimiento(){        
        // Spreads only with range at least 1 and after HexBase contact.
        if(CapacidadDeRangoAtaque>=1 & activar){
            spawnSafe = true;
            for(int i = 0 ; i < 6; i++){                                        
            Rigidbody ExplorerInstance = Instantiate(ExplorerrDMG, transform.position, transform.rotation);                
                //Añadiendo rango inicial de spawn                                       
                float angle = i * Mathf.PI * 2f / 6.0f +  Mathf.PI*degreeOffset/180;  
                ExplorerInstance.transform.position +=  new Vector3(gameManager.radius * Mathf.Cos(angle), 0f, gameManager.radius * Mathf.Sin(angle));            
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().parent = gameObject;
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().fuente = fuente;
                fuente.GetComponent<Player>().explorerCorrelativoDMG +=1;
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().correlativo = fuente.GetComponent<Player>().explorerCorrelativoDMG;            
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().Trayectoria.Add(gameObject);
                // Range drops by exactly one per step; walls cost nothing here, they either block
                // or let the step through.
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().CapacidadDeRangoAtaque = CapacidadDeRangoAtaque-1;
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().activar = false;  
                // Called only after the range is set, since Startt reads it.
                ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>().Startt();                
                Ray ray = new Ray(transform.position, (ExplorerInstance.transform.position-transform.position).normalized); 
                Debug.DrawLine(ExplorerInstance.transform.position , transform.position, Color.blue);  

                RaycastHit hit;

                        if(Physics.Raycast(ray, out hit,  Mathf.Infinity,targetLayer))
                        {
                            // Only obstacleType 1 blocks the line; other ParedHexHijo hits leave
                            // the child in place.
                            if(ExplorerInstance!=null&ExplorerInstance.transform.gameObject.GetComponent<ExplorerDMG>()!=null&hit.collider.gameObject.GetComponent<ParedHexHijo>()!=null
                            &&hit.collider.gameObject.GetComponent<ParedHexHijo>().obstacleType==1){
                                Destroy(ExplorerInstance.gameObject);                                
                            }                    
                        } 
            }            
        }
        //Autodestruction si no maneja impulso

        if(CapacidadDeRangoAtaque<0){
            Destroy(gameObject);
        }
        // Appends itself after the parent entry a child already holds.
        Trayectoria.Add(gameObject);       
    }    

    public void Autodestruccion(){
        if(!activar){
            Destroy(gameObject);
        }
    }

    public void OnTriggerStay(Collider other) {        
        // The activar guard makes spreading happen once, on first contact, with no timer.
        if(other.tag == "HexBase" & activar==false){            
            activar = true;
            this.HexBase = other.gameObject;            
            determinarMovimiento();
        }  

        if(other.tag == "ExplorerDMG"){
            // Keeps the explorer with more range left, or on a tie the lower correlativo.
            if(other.GetComponent<ExplorerDMG>().CapacidadDeRangoAtaque<CapacidadDeRangoAtaque){
                Destroy(other.gameObject);
            }
            if((other.GetComponent<ExplorerDMG>().CapacidadDeRangoAtaque==CapacidadDeRangoAtaque)&(other.GetComponent<ExplorerDMG>().correlativo>correlativo)){                
                Destroy(other.gameObject);
            }
        }
    }
}
