using LitJson;

namespace PokeMon
{
    /// <summary>
    /// Hooks of SaveableDataMgr&lt;T&gt;: write a changed item, or a new one, to the database.
    /// </summary>
    public delegate void DelegateSaveItemToDB<T>(T data);

    public delegate void DelegateSaveNewItemToDB<T>(T data);

    /// <summary>
    /// Called by CommonFunction.LoadTableFromTxt for each line of a text table that splits into
    /// more than one item: the line's index, its items and the caller's param.
    /// </summary>
    public delegate void TxtTableParser(int lineIdx, string[] items, object param);

    /// <summary>
    /// Gives the text of a static table by its file name (e.g. "daoju.json").
    /// </summary>
    public delegate string StaticTableContentLoader(string tableName);

    /// <summary>
    /// Visited once for each grid cell of an area.
    /// </summary>
    public delegate void GridInAreaTravelFunc(int x, int y);

    /// <summary>
    /// A timer's callback; it gets the id of the timer that fired.
    /// </summary>
    public delegate void TimerDelegate(int timerId);

    /// <summary>
    /// Called after PropMgr stores a property, with its name and new value as text.
    /// </summary>
    public delegate void DelegatePropChanged(string propName, string newValue);

    /// <summary>
    /// Delivers a message to an entity's view object (the view is an engine object the logic
    /// layer does not know).
    /// </summary>
    public delegate void DelegateSendMsgToView(object view, string msg);
}
