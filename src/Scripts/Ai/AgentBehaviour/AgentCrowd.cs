/*
 * Moves a spawned agent toward targetInfo.target using a light flocking rule set, driven by an
 * externally called UpdateLoop. Each call first measures a smoothed speed for the animation
 * component. When stopInRange is set, it then stops or resumes the agent by its flat distance to
 * the target collider. Every scanInterval seconds StarCast fires up to four rays and stores their
 * hit points in agents, where Vector3.zero marks an empty slot. Flock turns those points into a
 * yaw every flockInterval seconds and moves the agent forward on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime;

namespace AgentBehaviour
{
public class AgentCrowd : MonoBehaviour
{
    public Agent agent;
    public AgentAnimations agentAnimation;
    public AgentFSM agentFSM;
    public LayerMask agentMask;
    public bool useCohesion = false;
    public bool useAlignment = false;
    public bool useSeparation = false;
    public bool smooth = false;
    public float speed = 1f;
    public float maxSpeed = 1f;
    public float maxSteer = 0.05f;
    public float turnSpeed = 1f;
    bool isDead;

    public float separationWeight = 1.0f;
    public float alignmentWeight = 1.0f;
    public float cohesionWeight = 1.0f;

    public float desiredSeparation = 0.6f;
    public float scanRadius = 2f;
    public float scanInterval = 0.5f;
    private Vector3 newVelocity = Vector3.zero;
    private float flockInterval = 0.2f;

    public bool stopInRange;

    private float nextScan;
    private float scanOffset;
    private float nextScanDist;

    private Vector3 _separation;
    private Vector3 _alignment;
    private Vector3 _cohesion;

    public Vector3 velocity;         
    public Vector3 lerpedVelocity;   
    public float velocityMagnitude;  

    private Vector3 lastPosition;    
    private Vector2 lastSeparationSum;

    private float nextFlock;

    [System.Serializable]
    public class TargetInformation
    {
        public Vector3 target;
        public GameObject targetGameObject;
        public Collider targetCollider;
        public float targetSize;
        public Building targetScript;
        public GameObject targetCenterObject;

        public TargetInformation() { }

        public TargetInformation(Vector3 _target) {

            target = _target;
            targetGameObject = null;
            targetCollider = null;
            targetSize = 0;
            targetCenterObject = null;
        }

        public TargetInformation(Vector3 _target, GameObject _targetGameObject, Collider _targetCollider, float _targetSize, Building _targetScript) {

            this.target = _target;
            this.targetGameObject = _targetGameObject;
            this.targetCollider = _targetCollider;
            this.targetSize = _targetSize;
            this.targetScript = _targetScript;

            if(targetScript != null)
                this.targetCenterObject = targetScript.prop.centerObject;
        }
    }

    public List<TargetInformation> targetInfos = new List<TargetInformation>();
    public TargetInformation targetInfo;

    public bool slowDown = false;
    bool isSlowdown;

    bool kinematicIsOn;
    float kinematicPause;

    public float stopRange;
    public float moveSpeed;

    bool isEnabled = true;

    /// <summary>
    /// Reads per-agent tuning from agent and resets the hit buffer, so no points carry over from
    /// before the spawn. Random.Range with ints gives a scan offset of 0, 1 or 2.
    /// </summary>
    public void OnSpawned()
    {
       stopRange = agent.GetOriginalFloat("_StopRange");
       moveSpeed = agent.GetOriginalFloat("_MoveSpeed");
       isEnabled = true;
       isFlocking = true;
       isDead = false;
       scanOffset = Random.Range(0, 3);

       gameObject.layer = LayerMask.NameToLayer("Enemy");

       agents = new Vector3[4];
    }

    public void UpdateLoop() {
        
        // Once Stop or Freeze clears isEnabled, nothing below runs, including the range test,
        // until Go or Unfreeze sets it again.
        if(!isEnabled)
            return;
        
        if(isSlowdown){

            // Lerp clamps its factor, so at frame times of 0.01 s or more the speed drops straight
            // to 0 and flocking ends in that call.
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * 100);
            if(speed <= 0)
            {
                isSlowdown = false;
                isFlocking = false;
            }
        }

        // Velocity comes from the position change, smoothed by the 0.1 lerp; AgentAnimations reads
        // velocityMagnitude to set the walk playback speed.
        velocity = (transform.position - lastPosition) / Time.deltaTime;
        lerpedVelocity = Vector3.Lerp(lerpedVelocity, velocity, 0.1f); 
        velocityMagnitude = lerpedVelocity.magnitude;
        lastPosition = transform.position;

        // nextScanDist advances only when a target collider exists. Without one, Go runs on each
        // call, and it does nothing while the agent is flocking and enabled.
        if(Time.time > nextScanDist){

        if(stopInRange){

            if(!isDead){

            if(targetInfo.targetCollider != null){

                nextScanDist = Time.time + scanInterval;

                // The test uses squared distance on the XZ plane. Example: stopRange 2 and
                // targetSize 4 give a threshold of 4, squared 16; an agent 3 units away (9) stops.
                Vector2 delta = new Vector2(targetInfo.targetCollider.bounds.center.x, targetInfo.targetCollider.bounds.center.z) - new Vector2(transform.position.x, transform.position.z);
                float sqrCap = delta.sqrMagnitude;
                if (sqrCap < (stopRange + targetInfo.targetSize/2) * (stopRange + targetInfo.targetSize/2))
                    Stop();
                else
                    Go();
            }
            else
                Go();
            }
        }
        }

        if(!isFlocking)
            return;
        
        // The offset sits on both sides of the test, so after the first scan the period is
        // scanInterval; the offset only shifts when the first scan happens.
        if(Time.time + scanOffset > nextScan)
        {
            nextScan = Time.time + scanOffset + scanInterval;
            StarCast();
        }

        Flock();
    }

    private void StarCast(){
        Vector3 rayStart = agent.collider.bounds.center; //origin of the ray
                
        RaycastHit hitForw;
        RaycastHit hitBack;
        RaycastHit hitSide;
        RaycastHit hitSide2;
        
        // Above 200 active enemies only the side rays are cast, and any slot not hit keeps its
        // earlier point.
        if(WaveManager.Instance.totalActiveEnemies > 200){

        if (Physics.Raycast(rayStart, transform.right, out hitSide, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide.point);
            agents[2] = hitSide.point;
        }
                
        if (Physics.Raycast(rayStart, -transform.right, out hitSide2, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide2.point);
            agents[3] = hitSide2.point;
        }
        }
        else
        {
                
        if (Physics.Raycast(rayStart, transform.forward, out hitForw, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitForw.point);
            agents[0] = hitForw.point;
        }
        else
            agents[0] = Vector3.zero;

        if (Physics.Raycast(rayStart, -transform.forward, out hitBack, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitBack.point);
            agents[1] = hitBack.point;
        }
        else
            agents[1] = Vector3.zero;

        if (Physics.Raycast(rayStart, transform.right, out hitSide, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide.point);
            agents[2] = hitSide.point;
        }
            else
            agents[2] = Vector3.zero;
                
        if (Physics.Raycast(rayStart, -transform.right, out hitSide2, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide2.point);
            agents[3] = hitSide2.point;
        }
            else
            agents[3] = Vector3.zero;

        }
    }

    /// <summary>
    /// Index 0 holds the forward hit, 1 the back, 2 the right and 3 the left.
    /// </summary>
    public Vector3[] agents = new Vector3[4];
    public int _validAgents = 4;
    bool threadIsFinished = true;

    private void Flock() {

        Vector3 position = transform.position;
        Quaternion q = transform.rotation;

        //Allocate the new flocking direction according to the three rules: 
        Vector3 target = targetInfo.target;

        _separation = Vector3.zero;
        _alignment = transform.forward;
        _cohesion = transform.position;

        // As with scanning, the offset cancels after the first pass, so steering is recomputed
        // every flockInterval (0.2 s) while movement runs on each call.
        if(Time.time + scanOffset > nextFlock + flockInterval){
            nextFlock = Time.time + scanOffset;

            _validAgents = 4;

                for(int i = 0; i < agents.Length; i++){
                    
                    if(agents[i] == Vector3.zero){

                    _validAgents--;
                    continue;
                    }

                    Vector3 agent = agents[i];

                    _separation += GetSeparationVector(agent, position);
                    // Cohesion averages the agent's own position with the hit points. Example: at
                    // the origin with one hit at (1,0,0) the average is (0.5,0,0), giving
                    // direction (1,0,0).
                    _cohesion += agent;
                }

        // Alignment is only the agent's own forward scaled by one over the slot count, 0.25,
        // whatever the number of hits.
        float div = 1f / agents.Length;

        _alignment *= div;
        _cohesion *= 1f / (_validAgents + 1);


        _cohesion = (_cohesion - position).normalized;
        
        Vector3 _newVelocity = Vector3.zero;

        if(_validAgents > 0){

            _newVelocity = _separation * separationWeight +
                           _alignment * alignmentWeight +
                           _cohesion * cohesionWeight +
                           (target - position);
            
        }else{
        
            
            // With no hits, the heading is just the raw offset to the target.
            _newVelocity = target - position;
        }

        rotation = Quaternion.FromToRotation(Vector3.forward, _newVelocity.normalized);
        // Only the yaw of the new heading is kept, so the agent stays upright.
        rotation = Quaternion.Euler(new Vector3(0, rotation.eulerAngles.y, 0));
        }

        // Between recomputations the agent keeps turning toward the last stored rotation at
        // turnSpeed.
        transform.rotation = Quaternion.Slerp(q, rotation, turnSpeed * Time.deltaTime);
        transform.position = position + transform.forward * (speed * Time.deltaTime);
    }

    Vector3 currentPosition;
    Quaternion currentRotation;
    Quaternion rotation;
    Vector3 targetPosition;

    /// <summary>
    /// Pushes away from a hit point, fading linearly to zero at desiredSeparation. Example: with
    /// 0.6, a point 0.3 away gives scaler 0.5 and a vector of length 0.5 pointing away.
    /// </summary>
    private Vector3 GetSeparationVector(Vector3 target, Vector3 _position) {

        Vector3 diff = _position - target;
        float diffLen = diff.magnitude;
        float scaler = Mathf.Clamp01(1f - diffLen / desiredSeparation);
        return diff * (scaler / diffLen);
    }

    protected virtual Vector3 Limit(Vector3 v, float max){

        if (v.sqrMagnitude > max * max) {
            return Vector3.ClampMagnitude(v, max);
            }
            
        return v;
    }

    public void Freeze(){

        if(isEnabled){
        isEnabled = false;
        agentAnimation.StopAnimation();
        }
    }

    public void Unfreeze(){

        if(!isEnabled){
        // Agents tagged "deactive" stay frozen.
        if(transform.tag != "deactive"){
        isEnabled = true;
        agentAnimation.StartWalkAnimation();
        }
        }
    }

    /// <summary>
    /// Clears only isEnabled and leaves speed and isFlocking as they are; Go restores everything.
    /// </summary>
    public void Stop(){

        if(isEnabled){
            isEnabled = false;
        }
    }

    private void OnDrawGizmosSelected() {
       
    }

    private void OnDrawGizmos(){

        Debug.DrawLine(transform.position, targetInfo.target, Color.green);
    }

    /// <summary>
    /// Resumes after a stop, freeze or finished slowdown by restoring the spawn move speed, the
    /// Enemy layer and the walk clip.
    /// </summary>
    public void Go() {

        if(!isFlocking || !isEnabled){
        isSlowdown = false;
        isFlocking = true;
        isEnabled = true;
        SetSpeed(moveSpeed);
        gameObject.layer = LayerMask.NameToLayer("Enemy");
        agentAnimation.StartWalkAnimation();
        }
    }
    public void Slowdown() {

        if(isFlocking){
        isSlowdown = true;
        }

    }

    /// <summary>
    /// Only skips the range test; movement goes on while the agent is enabled and flocking.
    /// </summary>
    public void Dead(){

        isDead = true;
    }

    bool isFlocking = true;

    public void SetSpeed(float _speed)
    {
        speed = _speed;
        maxSpeed = _speed;
    }
}
}
