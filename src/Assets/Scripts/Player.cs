/*
 * Controls a first-person player from keyboard, mouse and touch input. It moves a
 * CharacterController, turns the body and camera, and removes or places blocks in the map through
 * raycasts. Update reads input in a fixed order, so tryUp and tryDown are set before Fly and Jump
 * read them, and gravity is applied last. Yaw and pitch are kept in targetRotation and eased
 * toward each frame. After startActive, one coroutine loads and unloads 16-unit chunks around the
 * player and another saves player state every two seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {
    /// <summary>
    /// Holds an inclusive range of chunk indices along x (cx0 to cx1) and z (cz0 to cz1).
    /// </summary>
    private struct chunksBoundary
    {
        public int cx0;
        public int cx1;
        public int cz0;
        public int cz1;
        public chunksBoundary(int cx0, int cx1, int cz0, int cz1)
        {
            this.cx0 = cx0;
            this.cx1 = cx1;
            this.cz0 = cz0;
            this.cz1 = cz1;
        }
    };
    Vector3 velocity;
    /// <summary>
    /// Holds the wanted pitch in x and yaw in y. Pitch goes to the camera and yaw to the body, and
    /// both are eased toward by Update.
    /// </summary>
    Vector3 targetRotation;
    float lastUpTime = 0;
    float lastJumpTime = 0;
    bool tryUp = false;
    bool jumpButtonPressed = false;
    bool tryDown = false;
    bool isFlying = false;
    bool mouseLeftDown = false;
    bool mouseRightDown = false;
    CharacterController controller;
    Rigidbody rbody;
    RectTransform canvasRT;
    int leftFingerCount = 0;
    int rightFingerCount = 0;
    bool isSprinting = false;
    Vector2 rightTouchStartPos;
    Vector2 rightTouchLastPos;
    float rightTouchStartTime;
    bool rightTouchValid;
    public float gravity = -9.81f;
    public float walkSpeed = 3f;
    public float sprintSpeed = 5f;
    public float jumpSpeed = 5f;
    public float flyHorizontalSpeed = 5f;
    public float flyVerticalSpeed = 5f;
    public float jumpRestTime = 1.0f;
    public float flyDoubleTime = 0.5f;
    public float mouseSensitivity = 3.0f;
    public float touchSensitivity = 0.5f;
    public float methodDistance = 5.0f;

    public int loadDistance = 16;
    public int unloadDistance = 24;

    public Vector3 pivotOffset = new Vector3(0.0f, 0.0f, 0.0f);
    public float rayOffset = 0.3f;
    public float playerRotSmooth = 0.2f;
    public float angleV_min = -89.0f;
    public float angleV_max = 89.0f;

    public float joystickRadius = 50f;

    public Map map;
    public Data data;
    public GameObject cam;
    public GameObject joystick;
    public GameObject stick;

    public Text positionText;
    public Text chunkText;
    public Text velocityText;
    public Text rotationText;
    public Text flyText;
    public Text collisionText;
    public Text operateText;
    public Text touchText;
    public Text touchEventText;

    enum FingerType {Left, Right, Jump};
    /// <summary>
    /// Maps a touch fingerId to the role given when that finger began, so later phases of the same
    /// finger go to the same handler.
    /// </summary>
    FingerType[] fingers = new FingerType[20];

    public float maxValidDelta = 50.0f;
    public float methodLimitTime = 1.0f;

    void Start() {
        controller = GetComponent<CharacterController>();
        canvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void startActive() {
        StartCoroutine("UpdateChunk");
        StartCoroutine("SaveInfo");
    }

    public void initConfig(Data.PlayerInfo playerInfo) {
        this.transform.position = playerInfo.position;
        targetRotation = playerInfo.rotation;
        // Pitch is put on the camera and yaw on the body, the same split Update uses, so the
        // restored view shows at once without easing.
        cam.transform.localEulerAngles = new Vector3(targetRotation.x, 0.0f, 0.0f);
        this.transform.localEulerAngles = new Vector3(0.0f, targetRotation.y, 0.0f);
        velocity = playerInfo.velocity;
        isFlying = playerInfo.isFlying;
    }

    void Update() {
        Vector3 camT = new Vector3(targetRotation.x, 0.0f, 0.0f);
        Vector3 playerT = new Vector3(0.0f, targetRotation.y, 0.0f);
        // The easing runs before the zero-deltaTime check, so the view keeps turning even while
        // time is stopped.
        this.transform.localRotation = Quaternion.Lerp(this.transform.localRotation, Quaternion.Euler(playerT), playerRotSmooth);
        cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(camT), playerRotSmooth);

        if (Time.deltaTime == 0f)
            return;

        // KeyboardMove must run before Fly and Jump, because it sets tryUp and tryDown for this
        // frame.
        MouseDown();
        MouseRotation();
        KeyboardMove();
        TouchUpdate();
        Fly();
        Jump();
        Velocity();
    }

    bool IsGrounded() {
        float height = controller.height;
        float radius = controller.radius;
        // A sphere of the controller's radius is cast from one controller height above the
        // position, straight down over that same height. Any hit counts as ground.
        return Physics.SphereCast(new Ray(this.transform.position + Vector3.up * height, Vector3.down), radius, height);
    }

    void Move(Vector3 delta) {
        // The delta is in the player's local frame, so forward input follows the current yaw.
        controller.Move(this.transform.TransformDirection(delta));
        Vector3 pos = this.transform.position;
        this.positionText.text = "position: (" + ((int)pos.x).ToString() + ", " + ((int)pos.y).ToString() + ", " + ((int)pos.z).ToString() + ")";
        // Floor keeps negative positions in the right chunk. For example, x = -1 gives chunk -1,
        // not 0.
        int cx = (int)Mathf.Floor(pos.x / 16.0f);
        int cz = (int)Mathf.Floor(pos.z / 16.0f);
        this.chunkText.text = "chunk: (" + cx.ToString() + ", " + cz.ToString() + ")";
    }

    void Rotate(float dx, float dy) {
        targetRotation.x -= dy;
        targetRotation.y += dx;

        targetRotation.x = Mathf.Clamp(targetRotation.x, angleV_min, angleV_max);
        // C# % keeps the sign of the left operand, so -10 stays -10 and is then raised to 350.
        // This keeps yaw in [0, 360).
        targetRotation.y = targetRotation.y % 360f;
        if (targetRotation.y < 0f) targetRotation.y += 360f;
        rotationText.text = "rotation: (" + ((int)targetRotation.x).ToString() + ", " + ((int)targetRotation.y).ToString() + ", " + ((int)targetRotation.z).ToString() + ")";
    }

    void Velocity() {
        if (!isFlying) {
            velocity += new Vector3(0.0f, gravity, 0.0f) * Time.deltaTime;
        }
        controller.Move(velocity * Time.deltaTime);
        // This is an equality test, so vertical speed is cleared only when the flags are exactly
        // Below. If the player also touches a side, the flags differ and it is not cleared.
        if (controller.collisionFlags == CollisionFlags.Below) {
            velocity.y = 0f;
        }
        this.velocityText.text = "velocity: (" + ((int)velocity.x).ToString() + ", " + ((int)velocity.y).ToString() + ", " + ((int)velocity.z).ToString() + ")";
        collisionText.text = "collisionFlags: " + controller.collisionFlags.ToString();
    }
    void TryUp() {
        // Runs only on the press edge. Two presses closer together than flyDoubleTime toggle
        // flight. For example, presses at 3.0 s and 3.3 s with flyDoubleTime 0.5 toggle it.
        float dt = Time.time - lastUpTime;//double click
        print("TryUp:" + dt.ToString());
        lastUpTime = Time.time;
        if (dt < flyDoubleTime) {
            if (isFlying) {
                isFlying = false;
            }
            else {
                isFlying = true;
                // Vertical speed is cleared on entering flight, so speed built up by a fall does
                // not carry into flying.
                velocity.y = 0f;
            }
            this.flyText.text = "fly: " + isFlying.ToString();
        }
    }

    void Jump() {
        if (tryUp) {
            // While up is held, a grounded, non-flying player jumps again each time jumpRestTime
            // has passed since the last jump.
            if (Time.time - lastJumpTime > jumpRestTime) {
                if (isFlying||!IsGrounded()) return;
                print("jump");
                velocity += new Vector3(0.0f, jumpSpeed, 0.0f);
                lastJumpTime = Time.time;
            }
        }
    }

    void Fly() {
        if (isFlying) {
            if (tryUp) {
                controller.Move(this.transform.TransformDirection(new Vector3(0.0f, flyVerticalSpeed * Time.deltaTime, 0.0f)));
            }
        }
        // This downward move does not check isFlying, so holding Shift also pushes the player down
        // while walking.
        if (tryDown)
        {
            controller.Move(this.transform.TransformDirection(new Vector3(0.0f, -flyVerticalSpeed * Time.deltaTime, 0.0f)));
        }
    }

    chunksBoundary findChunksInDistance(float distance) {
        float left = this.transform.position.x - distance;
        float right = this.transform.position.x + distance;
        float bottom = this.transform.position.z - distance;
        float top = this.transform.position.z + distance;
        // Floor on the low edge and ceil on the high edge widen the range to whole chunks. For
        // example, x = 20 with distance 16 gives 4/16 and 36/16, so cx runs from 0 to 3.
        int minCx = Mathf.FloorToInt(left / 16.0f);
        int maxCx = Mathf.CeilToInt(right / 16.0f);
        int minCz = Mathf.FloorToInt(bottom / 16.0f);
        int maxCz = Mathf.CeilToInt(top / 16.0f);
        return new chunksBoundary(minCx, maxCx, minCz, maxCz);
    }

    IEnumerator UpdateChunk() {
        while (true) {
            chunksBoundary loadRegion = findChunksInDistance(loadDistance);
            // The unload range is wider than the load range. A chunk loaded near the edge
            // therefore stays until the player has moved further away, instead of flipping between
            // loaded and unloaded at one border.
            chunksBoundary unloadRegion = findChunksInDistance(unloadDistance);
            List<int[]> loadedChunks = map.getLoadedChunks();
            foreach (int[] pos in loadedChunks) {
                if (pos[0] < unloadRegion.cx0 || pos[0] > unloadRegion.cx1 || pos[1] < unloadRegion.cz0 || pos[1] > unloadRegion.cz1) {
                    map.unloadChunk(pos[0], pos[1]);
                }
            }
            List<int[]> onlyCalcedChunks = map.getOnlyCalcedChunks();
            foreach (int[] pos in onlyCalcedChunks) {
                // Chunks whose data is only calculated are kept one chunk beyond the load range
                // and unloaded past that.
                if (pos[0] < loadRegion.cx0 - 1 || pos[0] > loadRegion.cx1 + 1 || pos[1] < loadRegion.cz0 - 1 || pos[1] > loadRegion.cz1 + 1) {
                    map.unloadChunk(pos[0], pos[1]);
                }
            }
            for (int cx = loadRegion.cx0; cx <= loadRegion.cx1; cx++) {
                for (int cz = loadRegion.cz0; cz <= loadRegion.cz1; cz++) {
                    // Relies on the ordering of ChunkStatus values: any chunk at or below Calced
                    // is loaded inside the load range.
                    if (map.getChunkStatus(cx, cz) <= ChunkStatus.Calced) {
                        map.loadChunk(cx, cz);
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator SaveInfo() {
        while (true) {
            // Saves targetRotation, not the eased transform rotation, so a restore through
            // initConfig points the view at its goal.
            this.data.SavePlayerInfo(this.map.worldName, new Data.PlayerInfo(this.transform.position, targetRotation, velocity, isFlying));
            yield return new WaitForSeconds(2.0f);
        }
    }

    void KeyboardMove() {
        float speed;
        // Flying speed takes precedence over sprinting, and Left Ctrl only matters on the ground.
        if (isFlying) {
            speed = flyHorizontalSpeed;
        }
        else if (Input.GetKey(KeyCode.LeftControl)) {
            speed = sprintSpeed;
        }
        else {
            speed = walkSpeed;
        }
        float dx = Input.GetAxis("Horizontal") * speed * Time.deltaTime;
        float dz = Input.GetAxis("Vertical") * speed * Time.deltaTime;
        Vector3 delta = new Vector3(dx, 0.0f, dz);
        Move(delta);

        bool lastDown = tryUp;
        // The on-screen jump button keeps tryUp true through jumpButtonPressed, because this line
        // overwrites tryUp every frame.
        tryUp = Input.GetKey(KeyCode.Space) || jumpButtonPressed;
        if (lastDown == false && tryUp) {
            TryUp();
        }
        tryDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    void MouseRotation() {
        float mouseDeltaX = Input.GetAxis("Mouse X");
        float mouseDeltaY = Input.GetAxis("Mouse Y");
        Rotate(mouseDeltaX * mouseSensitivity, mouseDeltaY * mouseSensitivity);
    }

    void MouseDown() {
        // Acts only on the frame the button goes down, so holding it removes one block, not one
        // per frame.
        if (mouseLeftDown==false && Input.GetMouseButton(0)) {
            mouseLeftDown = Input.GetMouseButton(0);
            if (Physics.Raycast(cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out RaycastHit hit, methodDistance)) {
                GameObject target = hit.collider.gameObject;
                // Only objects tagged "Block" are removed. The other hit objects are left alone.
                if (target.tag != "Block") return;
                Vector3 pos = target.transform.position;
                map.deleteBlock((int)pos.x, (int)pos.y, (int)pos.z);
                // updateRound is called after every add or delete with the changed cell.
                map.updateRound((int)pos.x, (int)pos.y, (int)pos.z);
                operateText.text = "Operate: Destroy(" + pos.x.ToString() + "," + pos.y.ToString() + "," + pos.z.ToString() + ")";
            }
        }
        if (mouseRightDown==false && Input.GetMouseButton(1)) {
            mouseRightDown = Input.GetMouseButton(1);
            if (Physics.Raycast(cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out RaycastHit hit, methodDistance)){
                GameObject target = hit.collider.gameObject;
                if (target.tag != "Block")
                {
                    return;
                }
                // hit.normal moves from the hit block into the empty cell next to the face that
                // was clicked.
                Vector3 pos = target.transform.position + hit.normal;
                // No block is placed within 1 unit of the player's position or of the point one
                // unit below it.
                if (Vector3.Distance(this.transform.position, pos) <= 1f) {
                    return;
                }
                if (Vector3.Distance(this.transform.position + Vector3.down, pos) <= 1f)
                {
                    return;
                }
                // Block type 0 is the block placed here; the text below labels it Stone.
                map.addBlock(0, (int)pos.x, (int)pos.y, (int)pos.z);
                map.updateRound((int)pos.x, (int)pos.y, (int)pos.z);
                operateText.text = "Operate: Place(" + pos.x.ToString() + "," + pos.y.ToString() + "," + pos.z.ToString() + ") Stone";
            }
        }
        // Storing the current button state here gives the next frame its previous value for edge
        // detection.
        mouseLeftDown = Input.GetMouseButton(0);
        mouseRightDown = Input.GetMouseButton(1);
    }

    void TouchUpdate() {
        foreach (var touch in Input.touches) {
            switch (touch.phase) {
                case TouchPhase.Began:
                    // On a screen 1920 wide and 1080 high, a touch with x below 960 drives the
                    // joystick. A touch with x above 1280 and y below 360 is the jump button, and
                    // any other touch turns the view. Screen.width/2 and Screen.width*2/3 use
                    // integer division.
                    if (touch.position.x < Screen.width / 2) {
                        fingers[touch.fingerId] = FingerType.Left;
                        leftFingerCount++;
                        LeftTouchStart(touch.position);
                        touchEventText.text = "TouchEvent: Left Touch Start (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }else if(touch.position.x > Screen.width*2/3 && touch.position.y < Screen.height / 3)
                    {
                        fingers[touch.fingerId] = FingerType.Jump;//jump
                        JumpButtonDown();
                        touchEventText.text = "TouchEvent: Jump Down (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    else {
                        fingers[touch.fingerId] = FingerType.Right;
                        // Only the first right finger starts a look gesture, and the gesture ends
                        // only when the last right finger lifts. Extra fingers just change the
                        // count.
                        if (rightFingerCount == 0)
                        {
                            RightTouchStart(touch.position);
                        }
                        rightFingerCount++;
                        touchEventText.text = "TouchEvent: Right Touch Start (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    break;
                case TouchPhase.Moved:
                    if (fingers[touch.fingerId] == FingerType.Left) {
                        LeftTouchMove(touch.position);
                        touchEventText.text = "TouchEvent: Left Touch Move (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }else if (fingers[touch.fingerId] == FingerType.Right)
                    {
                        RightTouchMove(touch.position);
                        touchEventText.text = "TouchEvent: Right Touch Move (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    break;
                case TouchPhase.Ended:
                    if (fingers[touch.fingerId] == FingerType.Left) {
                        leftFingerCount--;
                        LeftTouchEnd(touch.position);
                        touchEventText.text = "TouchEvent: Left Touch End (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }else if (fingers[touch.fingerId] == FingerType.Right)
                    {
                        rightFingerCount--;
                        if (rightFingerCount == 0)
                        {
                            RightTouchEnd(touch.position);
                        }
                        touchEventText.text = "TouchEvent: Right Touch End (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    else
                    {
                        JumpButtonUp();
                        touchEventText.text = "TouchEvent: Jump Up (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    break;
                case TouchPhase.Canceled:
                    if (fingers[touch.fingerId] == FingerType.Left) {
                        leftFingerCount--;
                        LeftTouchCancel(touch.position);
                        touchEventText.text = "TouchEvent: Left Touch Cancel (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }else if (fingers[touch.fingerId] == FingerType.Right)
                    {
                        rightFingerCount--;
                        if (rightFingerCount == 0)
                        {
                            RightTouchCancel(touch.position);
                        }
                        touchEventText.text = "TouchEvent: Right Touch Cancel (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    else
                    {
                        JumpButtonUp();
                        touchEventText.text = "TouchEvent: Jump Up (" + touch.position.x.ToString() + "," + touch.position.y.ToString() + ")";
                    }
                    break;
                default:
                    break;
            }
        }
        // Both run every frame, even without touches. With the stick at zero, LeftTouchUpdate
        // moves by zero.
        LeftTouchUpdate();
        RightTouchUpdate();
        touchText.text = "Touch: " + leftFingerCount.ToString() + ", " + rightFingerCount.ToString() + "(" + Screen.width.ToString() + "," + Screen.height.ToString() + ")";
    }

    void SetJoystickPos(Vector2 joystickPos)
    {
        // Converts screen pixels to canvas units by ratio. For example, x = 960 on a screen 1920
        // wide with a canvas 1280 wide becomes 640.
        joystick.GetComponent<RectTransform>().anchoredPosition = new Vector2(joystickPos.x/Screen.width*canvasRT.rect.width, joystickPos.y / Screen.height * canvasRT.rect.height);
    }

    void SetStickPos(Vector2 stickPos)
    {
        stick.GetComponent<RectTransform>().anchoredPosition = new Vector2(stickPos.x / Screen.width * canvasRT.rect.width, stickPos.y / Screen.height * canvasRT.rect.height);
    }

    void LeftTouchStart(Vector2 pos)
    {
        joystick.SetActive(true);
        SetJoystickPos(pos);
        SetStickPos(Vector2.zero);
    }

    void LeftTouchMove(Vector2 pos)
    {
        Vector2 joystickPos = joystick.GetComponent<RectTransform>().anchoredPosition;
        // Gives the finger's offset from the joystick centre, in canvas units.
        Vector2 stickPos = new Vector2(pos.x / Screen.width * canvasRT.rect.width, pos.y / Screen.height * canvasRT.rect.height) - joystickPos;
        float sd = stickPos.sqrMagnitude;
        float jr2 = joystickRadius * joystickRadius;
        // Squared lengths are compared, so no square root is needed. With joystickRadius 50, an
        // offset longer than 100 turns on sprinting and is cut back to length 100.
        if (sd > 4f * jr2)
        {
            isSprinting = true;
            stickPos = stickPos.normalized * joystickRadius * 2;
        }
        else
        {
            isSprinting = false;
        }
        stick.GetComponent<RectTransform>().anchoredPosition = stickPos;
    }

    void LeftTouchUpdate()
    {
        Vector2 stickPos = stick.GetComponent<RectTransform>().anchoredPosition;
        float speed = isSprinting ? sprintSpeed : walkSpeed;
        Vector3 move = Vector3.zero;
        // The offset is divided by the radius, so the speed multiplier goes up to 2. For example,
        // an offset of (50, 0) at walkSpeed 3 moves 3 units per second to the side.
        move.x = stickPos.x / joystickRadius * speed * Time.deltaTime;
        move.z = stickPos.y / joystickRadius * speed * Time.deltaTime;
        Move(move);
    }

    void LeftTouchEnd(Vector2 pos)
    {
        joystick.SetActive(false);
        SetStickPos(Vector2.zero);
    }

    void LeftTouchCancel(Vector2 pos)
    {
        joystick.SetActive(false);
        SetStickPos(Vector2.zero);
    }

    void RightTouchStart(Vector2 pos) {
        rightTouchStartPos = pos;
        rightTouchLastPos = pos;
        rightTouchStartTime = Time.time;
        rightTouchValid = true;
    }

    /// <summary>
    /// The view always turns by the drag since the last position. Moving more than maxValidDelta
    /// pixels from the start cancels any tap or hold action for this gesture.
    /// </summary>
    void RightTouchMove(Vector2 pos)
    {
        Vector2 delta = pos - rightTouchLastPos;
        Rotate(delta.x * touchSensitivity, delta.y * touchSensitivity);
        rightTouchLastPos = pos;
        if ((pos - rightTouchStartPos).sqrMagnitude > maxValidDelta * maxValidDelta)
        {
            rightTouchValid = false;
        }
    }

    void RightTouchUpdate()
    {
        if(!rightTouchValid)
        {
            return;
        }
        // A gesture held still for longer than methodLimitTime removes the block under the finger.
        // It then marks itself invalid, so one hold removes one block.
        if (Time.time - rightTouchStartTime > methodLimitTime)
        {
            if (Physics.Raycast(cam.GetComponent<Camera>().ScreenPointToRay(rightTouchLastPos), out RaycastHit hit, methodDistance))
            {
                GameObject target = hit.collider.gameObject;
                if (target.tag != "Block") return;
                Vector3 pos = target.transform.position;
                map.deleteBlock((int)pos.x, (int)pos.y, (int)pos.z);
                map.updateRound((int)pos.x, (int)pos.y, (int)pos.z);
                operateText.text = "Operate: Destroy(" + pos.x.ToString() + "," + pos.y.ToString() + "," + pos.z.ToString() + ")";
                rightTouchValid = false;
            }
        }
    }

    void RightTouchEnd(Vector2 pos) {
        if (!rightTouchValid)
        {
            return;
        }
        // A release that is still valid before methodLimitTime counts as a tap and places a block,
        // with the same face and distance rules as a right click.
        if (Time.time - rightTouchStartTime < methodLimitTime)
        {
            if (Physics.Raycast(cam.GetComponent<Camera>().ScreenPointToRay(pos), out RaycastHit hit, methodDistance))
            {
                GameObject target = hit.collider.gameObject;
                if (target.tag != "Block") return;
                Vector3 pos2 = target.transform.position + hit.normal;
                if (Vector3.Distance(this.transform.position, pos2) <= 1f)
                {
                    return;
                }
                if (Vector3.Distance(this.transform.position + Vector3.down, pos2) <= 1f)
                {
                    return;
                }
                map.addBlock(0, (int)pos2.x, (int)pos2.y, (int)pos2.z);
                map.updateRound((int)pos2.x, (int)pos2.y, (int)pos2.z);
                operateText.text = "Operate: Place(" + pos2.x.ToString() + "," + pos2.y.ToString() + "," + pos2.z.ToString() + ") Stone";
            }
        }
        rightTouchValid = false;
    }

    void RightTouchCancel(Vector2 pos) {
        rightTouchValid = false;
    }

    void JumpButtonDown()
    {
        tryUp = true;
        jumpButtonPressed = true;
    }

    void JumpButtonUp()
    {
        tryUp = false;
        jumpButtonPressed = false;
    }
}
