/*
 * Swaps animation clips into body and face override controllers built in Awake, so one selected
 * entry of the VideoAnimation table drives whichever model is shown. SelectAnimation compares the
 * new entry with the previously applied one and overrides only the clip slots that differ. It then
 * replays every animator layer at its saved state and time, and rebuilds a prop on a fixed bone of
 * the model. Static fields hold the instance, the current animators (refreshed by the selector
 * event), the sex flag and the mouth data, so the static entry points rely on Awake having run
 * first.
 */
using UnityEngine;

public class AnimationProvider : MonoBehaviour
{
    /// <summary>
    /// One selectable entry: body, idle and face clips per sex, mouth data, icons, an optional prop
    /// with particle timing, and newPosition, the target index used by the moveshit reorder
    /// command.
    /// </summary>
    [System.Serializable]
    public class VideoAnimation
    {
        public string name;
        public AnimationClip maleClip;
        public AnimationClip femaleClip;
        public AnimationClip maleIdleClip;
        public AnimationClip femaleIdleClip;
        public AnimationClip faceClip;
        public AnimationClip femaleFaceClip;
        public AnimationClip faceIdleClip;
        public MouthAnimation mouthAnimation;
        public Texture2D maleIcon;
        public Texture2D femaleIcon;
        public int newPosition;
        public GameObject propPrefab;
        public float particleSystemDelay;
        public float particleSystemDuration;
    }
    public RuntimeAnimatorController baseMaleController;
    public RuntimeAnimatorController baseFemaleController;

    public RuntimeAnimatorController baseMaleFaceController;
    public RuntimeAnimatorController baseFaceController;

    /// <summary>
    /// Created in Awake over the base controllers; SelectAnimation writes clips into them and the
    /// static providers hand them out.
    /// </summary>
    AnimatorOverrideController maleController;
    AnimatorOverrideController femaleController;
    AnimatorOverrideController faceController;

    public VideoAnimation[] defaultAnimations;
    /// <summary>
    /// Refers to the same array as defaultAnimations; SelectAnimation and GetIcon index it
    /// directly, so indices must be within its length.
    /// </summary>
    VideoAnimation[] animations;

    public Vector3 propPosition;
    public Vector3 propAngles;
    public Vector3 malePropPosition;
    public Vector3 malePropAngles;

    static AnimationProvider instance;
    static Animator animator;
    static Animator faceAnimator;
    static MouthAnimation mouthAnimation;

    GameObject currentProp;
    static ParticleSystem currentParticles;

    /// <summary>
    /// Index of the entry whose clips are applied; SelectAnimation diffs against it, but only
    /// advances it while an animator is assigned.
    /// </summary>
    int lastAnimation = 1;

    [ContextMenu("moveshit")]
    public void moveshit()
    {
        // Places each entry at its newPosition, e.g. values 2,0,1 move entry 0 to index 2;
        // duplicate values overwrite and leave null slots, and a value outside the length throws.
        var newAnims = new VideoAnimation[defaultAnimations.Length];
        for (int i = 0; i != defaultAnimations.Length; i++)
        {
            newAnims[defaultAnimations[i].newPosition] = defaultAnimations[i];
        }
        defaultAnimations = newAnims;
    }

    [ContextMenu("setLocations")]
    public void setLocations()
    {
        // Makes every newPosition equal to its current index, so a following moveshit keeps the
        // order unchanged.
        for(int i = 0; i != defaultAnimations.Length; i++)
        {
            defaultAnimations[i].newPosition = i;
        }
    }
    
    /// <summary>
    /// Last sex passed to a provider; SelectAnimation uses it to choose the prop's parent bone and
    /// offsets.
    /// </summary>
    static bool isFemale = true;

    void Awake()
    {
        instance = this;
        maleController = new AnimatorOverrideController();
        maleController.name = "male";
        maleController.runtimeAnimatorController = baseMaleController;

        femaleController = new AnimatorOverrideController();
        femaleController.runtimeAnimatorController = baseFemaleController;
        femaleController.name = "female";

        faceController = new AnimatorOverrideController();
        faceController.name = "face";
        faceController.runtimeAnimatorController = baseFaceController;

        animations = defaultAnimations;

        // The animators are only set when this event fires; until then the state replay and
        // SetBool steps are skipped.
        DranevikSelector.dranevikChangedEvent += DranevikChanged;
        SelectAnimation(1);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        DranevikSelector.dranevikChangedEvent -= DranevikChanged;
    }

    void DranevikChanged()
    {
        animator = Model.Instance.animator;
        faceAnimator = Model.Instance.faceAnimator;
    }

    public static RuntimeAnimatorController ControllerProvider(bool female)
    {
        isFemale = female;
        return instance.GetController(female);
    }

    public static RuntimeAnimatorController FaceControllerProvider(bool female)
    {
        isFemale = female;
        return instance.GetFaceController(female);
    }

    RuntimeAnimatorController GetController(bool female)
    {
        if(female)
            return femaleController;
        else
            return maleController;
    }

    RuntimeAnimatorController GetFaceController(bool female)
    {
        // A single face controller serves both sexes; the argument does not affect the result.
        return faceController;
    }

    public static void ActiveParticles(bool active)
    {
        if (currentParticles != null)
        {
            currentParticles.gameObject.SetActive(active);
        }
    }

    public bool SelectAnimation(int which)
    {
        AnimatorStateInfo[] state = null;
        int oldAnimation = lastAnimation;

        if (animator != null)
        {
            lastAnimation = which;
            // Saves each layer's state hash and normalized time before clips change, so the
            // animator can resume at the same point afterwards.
            state = new AnimatorStateInfo[animator.layerCount];
            for (int i = 0; i < animator.layerCount; i++)
            {
                state[i] = animator.GetCurrentAnimatorStateInfo(i);
            }
        }

        var selectedValue = animations[which];

        var last = animations[oldAnimation];

        if (last.femaleIdleClip != selectedValue.femaleIdleClip)
        {
            femaleController["Idle_CloseUp"] = selectedValue.femaleIdleClip;
        }
        if(last.femaleClip != selectedValue.femaleClip)
        { 
            femaleController["Talk_Basic"] = selectedValue.femaleClip;
        }
        // The female face clip and faceClip both write the face controller's "Talk_Basic" slot;
        // when both differ, the later faceClip assignment wins.
        if(last.femaleFaceClip != selectedValue.femaleFaceClip)
        {
            faceController["Talk_Basic"] = selectedValue.femaleFaceClip;
        }

        if(last.maleIdleClip != selectedValue.maleIdleClip)
        {
            maleController["Idle_CloseUp"] = selectedValue.maleIdleClip;
        }
        if(last.maleClip != selectedValue.maleClip)
        { 
            maleController["Talk_Basic"] = selectedValue.maleClip;
        }
        if(last.faceClip != selectedValue.faceClip)
        { 
            faceController["Talk_Basic"] = selectedValue.faceClip;
        }
        if(last.faceIdleClip != selectedValue.faceIdleClip)
        { 
            faceController["Idle_CloseUp"] = selectedValue.faceIdleClip;
        }

        mouthAnimation = selectedValue.mouthAnimation;
        if (animator != null)
        {
            // A zero-time update lets the animator take in the new overrides before each layer is
            // replayed from its saved state.
            animator.Update(0);
            for (int i = 0; i < animator.layerCount; i++)
            {
                animator.Play(state[i].nameHash, i, state[i].normalizedTime);
            }
        }

        // The previous prop is destroyed on every call, even when the new entry uses the same
        // prefab.
        if (currentProp != null)
        {
            Destroy(currentProp);
            currentProp = null;
        }

        if (selectedValue.propPrefab != null)
        {
            currentProp = Instantiate(selectedValue.propPrefab) as GameObject;

            Transform parent;
            if (isFemale) // female
            {
                // Fixed child-index path into the model hierarchy; the female and male paths
                // differ only in their second index, and any change to the hierarchy moves or
                // breaks the attachment point.
                parent = Model.Instance.transform.GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetChild(0);
                currentProp.transform.parent = parent;
                currentProp.transform.localPosition = propPosition;
                currentProp.transform.localEulerAngles = propAngles;
            }
            else // male
            {
                parent = Model.Instance.transform.GetChild(0).GetChild(2).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetChild(0);
                currentProp.transform.parent = parent;
                currentProp.transform.localPosition = malePropPosition;
                currentProp.transform.localEulerAngles = malePropAngles;
            }
            
            // Scale is reset after parenting so the prop does not take on the bone's scale.
            currentProp.transform.localScale = Vector3.one;

            // The particle system is expected on the prop's first child; a prop with no children
            // makes GetChild throw.
            var pSystem = currentProp.transform.GetChild(0).GetComponent<ParticleSystem>();

            if (pSystem != null)
            {
                pSystem.startDelay = selectedValue.particleSystemDelay;
            }
            else
            {
                Debug.LogError("No particle system found.");
            }

            // Stored even when null, in which case ActiveParticles has nothing to toggle.
            currentParticles = pSystem;
        }
        else
        {
            currentParticles = null;
        }

        return true;
    }

    public static MouthAnimation GetAnimation()
    {
        return mouthAnimation;
    }

    public static void SetAnimationAfterSexChange()
    {
        // Reapplying the current entry finds no clip differences, so in effect it replays the
        // layers and reattaches the prop using the sex recorded by the providers.
        instance.SelectAnimation(instance.lastAnimation);
    }

    public void SetListen(bool value)
    {
        // Each animator is updated independently, so listening state still reaches whichever one
        // is present.
        if (animator != null)
        {
            animator.SetBool("IsListening", value);
        }
        if (faceAnimator != null)
        {
            faceAnimator.SetBool("IsListening", value);
        }
    }

    public void SetActive(bool value)
    {
        if (animator != null)
        {
            animator.SetBool("IsActive", value);
        }
        if (faceAnimator != null)
        {
            faceAnimator.SetBool("IsActive", value);
        }
    }

    public Texture2D GetIcon(int i, Sex sex)
    {
        // Sex.Boy gets the male icon; any other value gets the female icon.
        if(sex == Sex.Boy)
        {
            return animations[i].maleIcon;
        }
        else
        {
            return animations[i].femaleIcon;
        }
    }
}
