/*
 * Moves an agent toward targetInfo.target from Unity's Update, keeping neighbour Transforms rather
 * than hit points. Each frame it smooths its measured velocity and, when stopInRange is set, stops
 * or resumes by XZ distance to the target collider. It raycasts every scanInterval seconds to fill
 * agents. Every flockInterval seconds it blends separation, alignment, cohesion and the target
 * offset into a rotation, and it moves forward every frame. Stop here clears isFlocking while
 * isEnabled stays set, so the range test keeps running and can call Go later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime;

namespace AgentBehaviour
{
public class AgentCrowd_old : MonoBehaviour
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
    public float boundsWeight = 1.0f;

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
    private Vector3 _pursuit;
    private Vector3 _height;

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

    /// <summary>
    /// Random.Range with ints gives a scan offset of 0, 1 or 2; the neighbour array is replaced
    /// with nulls.
    /// </summary>
    void OnSpawned()
    {
       stopRange = agent.GetOriginalFloat("_StopRange");
       moveSpeed = agent.GetOriginalFloat("_MoveSpeed");
       isEnabled = true;
       isFlocking = true;
       isDead = false;
       scanOffset = Random.Range(0, 3);

       gameObject.layer = LayerMask.NameToLayer("Enemy");

       agents = new Transform[4];
    }

    bool isEnabled = true;

    void Update() {
        
        if(!isEnabled)
            return;
        
        if(isSlowdown){

            // Lerp clamps its factor, so at frame times of 0.01 s or more the speed hits 0 at once
            // and flocking ends.
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * 100);
            if(speed <= 0)
            {
                isSlowdown = false;
                isFlocking = false;
            }
        }

        // velocityMagnitude feeds the walk playback speed, and velocity is what Separate and Steer
        // subtract from their desired vectors.
        velocity = (transform.position - lastPosition) / Time.deltaTime;
        lerpedVelocity = Vector3.Lerp(lerpedVelocity, velocity, 0.1f); 
        velocityMagnitude = lerpedVelocity.magnitude;
        lastPosition = transform.position;

        // Without a target collider nextScanDist is not advanced, so Go runs every frame and does
        // nothing while the agent is flocking.
        if(Time.time > nextScanDist){

        if(stopInRange){

            if(!isDead){

            if(targetInfo.targetCollider != null){

                nextScanDist = Time.time + scanInterval;

                Vector2 delta = new Vector2(targetInfo.targetCollider.bounds.center.x, targetInfo.targetCollider.bounds.center.z) - new Vector2(transform.position.x, transform.position.z);
                float sqrCap = delta.sqrMagnitude;
                // Squared XZ distance is compared with (stopRange + targetSize/2) squared.
                // Example: stopRange 1 and targetSize 2 give 4, so an agent 1.5 away (2.25) stops.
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

        // Stop or a finished slowdown ends the frame here. The agent stays put, but the range test
        // above still runs and can call Go.
        if(!isFlocking)
            return;
        
        if(Time.time + scanOffset > nextScan)
        {
            nextScan = Time.time + scanOffset + scanInterval;
            StarCast();

        }

        Flock();
    }

    /// <summary>
    /// Index 0 holds the forward neighbour, 1 the back, 2 the right and 3 the left; null marks an
    /// empty slot.
    /// </summary>
    public Transform[] agents = new Transform[4];

    private void StarCast(){
        Vector3 rayStart = agent.collider.bounds.center; //origin of the ray
        
        RaycastHit hitForw;
        RaycastHit hitBack;
        RaycastHit hitSide;
        RaycastHit hitSide2;
        // A missed ray leaves its slot unchanged, so a neighbour stays counted until another hit
        // replaces it; above 200 active enemies only the side slots are refreshed.
        if(WaveManager.Instance.totalActiveEnemies > 200){
        
        if (Physics.Raycast(rayStart, transform.right, out hitSide, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide.point);
            agents[2] = hitSide.collider.transform;
        }
                
        if (Physics.Raycast(rayStart, -transform.right, out hitSide2, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide2.point);
            agents[3] = hitSide2.collider.transform;
        }
        }
        else
        {
                
        if (Physics.Raycast(rayStart, transform.forward, out hitForw, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitForw.point);
            agents[0] = hitForw.collider.transform;
        }

        if (Physics.Raycast(rayStart, -transform.forward, out hitBack, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitBack.point);
            agents[1] = hitBack.collider.transform;
        }

        if (Physics.Raycast(rayStart, transform.right, out hitSide, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide.point);
            agents[2] = hitSide.collider.transform;
        }
                
        if (Physics.Raycast(rayStart, -transform.right, out hitSide2, scanRadius, agentMask))
        {
            Debug.DrawLine(rayStart, hitSide2.point);
            agents[3] = hitSide2.collider.transform;
        }

        }
    }

    private void Flock() {

        Vector3 position = transform.position;
        Quaternion q = transform.rotation;

        // The offset cancels after the first pass, so steering reruns every flockInterval (0.2 s).
        if(Time.time + scanOffset > nextFlock + flockInterval){
            nextFlock = Time.time + scanOffset;

        //Allocate the new flocking direction according to the three rules: 
        _separation = Vector3.zero;
        _alignment = transform.forward;
        _cohesion = transform.position;
        _pursuit = targetInfo.target;
        // count starts at 1 for the agent itself, whose forward and position seed alignment and
        // cohesion.
        int count = 1;

        for(int i = 0; i < agents.Length; i++){
                    
                    if(agents[i] == null)
                    continue;

                    Transform agent = agents[i];
                    _separation += GetSeparationVector(agent.position);
                    _alignment += agent.forward;
                    _cohesion += agent.position;
                    count++;
                }

        // Example: two neighbours give count 3, so alignment and cohesion become averages over
        // three entries.
        float div = 1f / count;

        _alignment *= div;
        _cohesion *= div;

        _cohesion = (_cohesion - position).normalized;

        Vector3 _newVelocity = _separation * separationWeight +
                               _alignment * alignmentWeight +
                               _cohesion * cohesionWeight +
                               (targetInfo.target - transform.position);

        Quaternion _rotation = Quaternion.FromToRotation(Vector3.forward, _newVelocity.normalized);
        // Zeroing x and z of the quaternion keeps only its w and y parts.
        _rotation.x = 0;
        _rotation.z = 0;

        if(_rotation != q){

        // The slerp runs from the new rotation toward the old one by t = exp(-turnSpeed * dt).
        // Example: turnSpeed 1 and dt 0.02 give t ≈ 0.98, about a 2% turn toward the new heading
        // per recompute.
        float t = Mathf.Exp(-turnSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(_rotation, q, t);
        }
        }

        // Forward movement happens every frame, outside the flock interval.
        transform.position = position + transform.forward * (speed * Time.deltaTime);
    }

        /// <summary>
        /// Uses the same linear falloff as a separation push, returning zero when the point
        /// coincides with the agent.
        /// </summary>
        private Vector3 GetSeparationVector(Vector3 target) {

        Vector3 diff = transform.position - target;
        float diffLen = diff.magnitude;
        float scaler = Mathf.Clamp01(1f - diffLen / desiredSeparation);
        return diffLen > 0f ? diff * (scaler / diffLen) : Vector3.zero;
    }

        /// <summary>
        /// Averages pushes from boids closer than separationWeight, each weighted by inverse
        /// squared distance, then turns the sum into a steering force of at most maxSteer. Example:
        /// a boid 0.5 away contributes a vector of length 2 pointing away.
        /// </summary>
        public Vector3 Separate(Vector3[] _boids, Vector3 _position){

        var v = new Vector3(0.0f, 0.0f, 0.0f);
        var count = 0;
        for (int i = 0; i < _boids.Length; i++)
        {
            var diff = _position - _boids[i];
            var sqrMag = Vector3.SqrMagnitude(diff);
            if (sqrMag > 0.0f && sqrMag < separationWeight * separationWeight)
            {
                diff /= sqrMag;
                v += diff;
                count++;
            }
        }

        if (count > 0)
        {
            v /= count;
        }

        if (v.sqrMagnitude > 0.0f)
        {
            v.Normalize();
            v *= maxSpeed;
            v -= velocity;
            v = Limit(v, maxSteer);
        }

        return v;
    }

    /// <summary>
    /// Turns the transform, keeping only w and y of the look rotation, toward targetInfo.target,
    /// then returns a force toward _target: the desired velocity minus the current velocity,
    /// limited to maxSteer.
    /// </summary>
    protected virtual Vector3 Steer(Vector3 _target, bool _slowDown){

        Vector3 _steer = Vector3.zero;

        Vector3 desired = _target - transform.position;

        float d = desired.sqrMagnitude;

            Quaternion _rotation;

            Vector3 _desiredRot = targetInfo.target - transform.position;

            _rotation = Quaternion.LookRotation(_desiredRot.normalized);

            _rotation.x = 0;
            _rotation.z = 0;

            Quaternion q = Quaternion.Euler(new Vector3(0, transform.localEulerAngles.y, 0));
            transform.localRotation = Quaternion.Slerp(q , _rotation, turnSpeed * Time.deltaTime);


        if(d > 0)
        {
            desired.Normalize();

            // With _slowDown, inside a radius of 100 * speed the desired speed scales with squared
            // distance. Example: speed 1 and distance 50 give d = 2500, a factor of 0.25 *
            // maxSpeed, then times speed.
            if(_slowDown && d < (100 * speed) * (100 * speed)){
                desired *= maxSpeed * d / ((100 * speed) * (100 * speed));
                desired *= speed;
            }else{
                desired *= maxSpeed;
                }

            Vector3 v = velocity;
            _steer = desired - v;
            _steer = Limit(_steer, maxSteer);
        }

        return _steer;
    }

    /// <summary>
    /// Returns v clamped to length max, or v unchanged when it is already short enough.
    /// </summary>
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
    /// Clears only isFlocking; Update keeps running, so velocity tracking, the range test and Go
    /// still work.
    /// </summary>
    public void Stop(){

        if(isFlocking){
            isFlocking = false;
        }
    }

    /// <summary>
    /// Shows the raycast radius in the editor when the object is selected.
    /// </summary>
    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, scanRadius);
    }

    private void OnDrawGizmos(){

        Debug.DrawLine(transform.position, targetInfo.target, Color.green);
    }

    bool isFlocking = true;

    /// <summary>
    /// Acts only when flocking is off, restoring the spawn speed, the Enemy layer and the walk
    /// clip.
    /// </summary>
    public void Go() {

        if(!isFlocking){
        isSlowdown = false;
        isFlocking = true;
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
    /// Only disables the range test.
    /// </summary>
    public void Dead(){

        isDead = true;
    }

    

    public void SetSpeed(float _speed)
    {
        speed = _speed;
        maxSpeed = _speed;
    }
}
}
