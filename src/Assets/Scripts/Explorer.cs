/*
 * Floods the hex board outward from a player to find where that player can move.
 * Player.SpawnExplorer seeds a root explorer. After a short delay, each active explorer spawns six
 * children around itself and charges each child the movement cost of any ParedHexHijo its ray
 * meets. When explorers overlap, only the one with the most capacity left survives. Explorers that
 * never touch a HexBase trigger remove themselves. Each child keeps its parent, so while posado,
 * Update draws a line back to it and hides that segment once the player's contador has moved past
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class Explorer : MonoBehaviour
{
    /// <summary>
    /// True on the root spawned by Player.SpawnExplorer; children are set false, so only a root can
    /// schedule DeterminarExploradores.
    /// </summary>
    public bool patron;
    public bool spawnSafe;
    public float detExplorersTimer = 0.1f;
    public GameObject[] Explorers;

    public GameObject parent; 
    public GameObject fuente; 
    public GameObject HexBase;
    /// <summary>
    /// Spawn number taken from the player's explorerCorrelativo counter; in OnTriggerStay it breaks
    /// capacity ties, and the lower number wins.
    /// </summary>
    public int correlativo;
    /// <summary>
    /// Stays -1 until the moving player targets this explorer, then holds the player's contador
    /// from that moment.
    /// </summary>
    public int contadorAux = -1;
    public float CapacidadDeMovimiento;
    public List<GameObject> Trayectoria = new List<GameObject>();
    public float timerMovimiento= 0.1f; 
    public float timerAutodestruccion= 0.02f; 
    public float degreeOffset = 30;    
    public Rigidbody Explorerr;  
    public bool activar;
    public LayerMask targetLayer;
    /// <summary>
    /// Movement cost of the wall the parent's ray hit in this child's direction; it is subtracted
    /// once, in Start.
    /// </summary>
    public float pivot;
    public GameObject wall;


    public GameObject desMarcar;
    public gameManager gameManager;
    public LineRenderer line;
    public Rigidbody lineFire;
    public bool posado;
    public bool IsFiring;
    public bool posicionDeAtaque;

    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>();
        // With the default timers, Autodestruccion runs before spreading, so an explorer that
        // found no HexBase is gone before it can spawn children.
        Invoke("determinarMovimiento", timerMovimiento);  
        Invoke("Autodestruccion", timerAutodestruccion);  
        // The parent writes pivot right after Instantiate, before Unity calls Start, so the
        // subtraction sees it. Example: 2 minus a pivot of 1.5 leaves 0.5, which keeps the
        // explorer but lets it spawn nothing, because spreading needs at least 1.
        CapacidadDeMovimiento = CapacidadDeMovimiento-pivot;
        if(CapacidadDeMovimiento<0){
            Destroy(gameObject);
        }
        // Exactly zero left clears the owning player's movementSafe.
        if(CapacidadDeMovimiento==0){
            fuente.GetComponent<Player>().movementSafe = false;
        }
    }

    void Update()
    {
        
        if(parent!=null){            
            Debug.DrawLine(parent.transform.position , transform.position, Color.blue);
            // One-shot: the flag is cleared first, so each request spawns a single fire line,
            // drawn from here to gameManager.posar when that is set.
            if(IsFiring){
                IsFiring=false;                
                Rigidbody fireLine = Instantiate(lineFire, transform.position, transform.rotation);  
                fireLine.GetComponent<LineRenderer>().SetPosition(0, transform.position);
                if(gameManager.posar!=null){
                    fireLine.GetComponent<LineRenderer>().SetPosition(1, gameManager.posar.transform.position);
                }  
            }
            // correlativo > 0 leaves out a root, which Player.SpawnExplorer never numbers.
            if(correlativo>0&posado){
                gameObject.GetComponent<MeshRenderer>().enabled = true;
                this.line.enabled = true;
                this.line.SetPosition(0, transform.position);
                this.line.SetPosition(1, parent.transform.position);            
                if(fuente.GetComponent<Player>().isMovng==false){
                    this.line.SetPosition(1, parent.transform.position);                    
                }else{
                    // When the moving player's current waypoint is this explorer, the line's far
                    // end follows the player, lowered by its offset to explorer height, and
                    // contadorAux records that waypoint index.
                    if(fuente.GetComponent<Player>().Trayectoria[fuente.GetComponent<Player>().contador]==gameObject){
                        this.line.SetPosition(1, new Vector3(fuente.transform.position.x, fuente.transform.position.y-fuente.GetComponent<Player>().offset, fuente.transform.position.z));   
                        contadorAux = fuente.GetComponent<Player>().contador;                     
                    }else{
                        this.line.SetPosition(1, parent.transform.position); 
                    }                    
                    // Once the player has moved past that index, this step is finished. Example:
                    // contadorAux 2 and contador 3 set posado false, and the block below hides the
                    // mesh and line.
                    if((fuente.GetComponent<Player>().contador>contadorAux)&contadorAux>=0){
                        posado = false;
                    }
                }
            }         
            if(posado==false){     
                gameObject.GetComponent<MeshRenderer>().enabled = false;
                this.line.enabled = false;       
            }
        }                  
    }

    public void determinarMovimiento(){        
        // Spreads only with at least one point left and after touching a HexBase.
        if(CapacidadDeMovimiento>=1 & activar){
            spawnSafe = true;
            for(int i = 0 ; i < 6; i++){                                        
            Rigidbody ExplorerInstance = Instantiate(Explorerr, transform.position, transform.rotation);                
                //Añadiendo rango inicial de spawn                                       
                float angle = i * Mathf.PI * 2f / 6.0f +  Mathf.PI*degreeOffset/180;  
                // Places children at 60° steps turned by degreeOffset; the default of 30 gives
                // 30°, 90°, 150°, 210°, 270° and 330°, each gameManager.radius away in the XZ
                // plane.
                ExplorerInstance.transform.position +=  new Vector3(gameManager.radius * Mathf.Cos(angle), 0f, gameManager.radius * Mathf.Sin(angle));            
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().parent = gameObject;
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().fuente = fuente;
                // The shared counter is bumped before it is assigned, so children across the whole
                // flood get strictly increasing numbers.
                fuente.GetComponent<Player>().explorerCorrelativo +=1;
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().correlativo = fuente.GetComponent<Player>().explorerCorrelativo;            
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().Trayectoria.Add(gameObject);
                
                // Children start inactive and must touch a HexBase themselves before their own
                // Autodestruccion runs.
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().activar = false;  
                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().patron = false;              
                // The ray has no length limit, so the first object on targetLayer in the child's
                // direction decides its wall and pivot, but only if that object carries
                // ParedHexHijo.
                Ray ray = new Ray(transform.position, (ExplorerInstance.transform.position-transform.position).normalized); 
                Debug.DrawLine(ExplorerInstance.transform.position , transform.position, Color.blue);  

                RaycastHit hit;

                        if(Physics.Raycast(ray, out hit,  Mathf.Infinity,targetLayer))
                        {
                            if(ExplorerInstance!=null&ExplorerInstance.transform.gameObject.GetComponent<Explorer>()!=null&hit.collider.gameObject.GetComponent<ParedHexHijo>()!=null){
                                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().wall = hit.transform.gameObject;
                                ExplorerInstance.transform.gameObject.GetComponent<Explorer>().pivot = hit.collider.gameObject.GetComponent<ParedHexHijo>().puntosMovimientoPromedio;
                            }                    
                        } 
            }            
        }
        //Autodestruction si no maneja impulso

        if(CapacidadDeMovimiento<0){
            Destroy(gameObject);
        }
        // A child already holds its parent, so its list ends with two entries; the root's list
        // holds only itself, which is what the check below uses to recognise the root.
        Trayectoria.Add(gameObject);
        if(patron &Trayectoria.Count ==1 & spawnSafe){
            // Only a root that has spread snapshots every Explorer-tagged object, after
            // detExplorersTimer.
            Invoke("DeterminarExploradores", detExplorersTimer);
        }
    }
    public void DeterminarExploradores()
    {                     
        Explorers = GameObject.FindGameObjectsWithTag("Explorer"); 
    }

    public void Autodestruccion(){
        // An explorer that landed off the board never got a HexBase trigger to set activar.
        if(!activar){
            Destroy(gameObject);
        }
    }

    public void OnTriggerStay(Collider other) {        
        if(other.tag == "HexBase"){             
            activar = true;
            this.HexBase = other.gameObject;
        }

        // A hex occupied by any player other than the owner stops the flood there.
        if(other.tag == "Player"&other.gameObject!=fuente){                        
            Destroy(gameObject);
        }  
        if(other.tag == "ExplorerDMG"){            
            // Overlapping a damage explorer marks this spot as one from which an attack reaches;
            // Player.Update collects these.
            posicionDeAtaque = true;
        }           

        if(other.tag == "Explorer"){
            // Both overlapping explorers run this check, so exactly one survives: the one with
            // more capacity left, or on equal capacity the one spawned earlier. Example: 2 against
            // 1 removes the 1; 2 against 2 with correlativo 4 and 9 removes the 9.
            if(other.GetComponent<Explorer>().CapacidadDeMovimiento<CapacidadDeMovimiento){
                Destroy(other.gameObject);
            }
            if((other.GetComponent<Explorer>().CapacidadDeMovimiento==CapacidadDeMovimiento)&(other.GetComponent<Explorer>().correlativo>correlativo)){                
                Destroy(other.gameObject);
            }
        }
    }
}
