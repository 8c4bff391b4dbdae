// What ObjectPool<T> keeps: an effect that lives for a while, moves each frame and draws itself.
internal interface IPoolItem
{
    /// <summary>
    /// The pool updates and draws only the items whose IsActive is true.
    /// </summary>
    bool IsActive { get; set; }
    void Update(float scrollX, float scrollY);
    void Draw(IMeshWriter writer, float originX, float originY, float alpha);
}
