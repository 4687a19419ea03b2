using LitJson;

namespace PokeMon
{
    // 界面回调
    public delegate void DelegateNoParam();

    public delegate void DelegateIntParam(int param);

    public delegate void DelegateObjParam(object param);

    /// <summary>
    /// An item chosen for a pet; json carries any extra choice (e.g. the skill it is used on),
    /// or null.
    /// </summary>
    public delegate void DelegateOnSetUseItemParam(PetData pet, ItemData item, JsonData json);

    /// <summary>
    /// The skill a pet forgets (0 when it keeps its skills) to learn skToLearn; param is the
    /// caller's own value.
    /// </summary>
    public delegate void DelegateReplaceSkill(PetData pet, int skToForget, int skToLearn, object param);
}
