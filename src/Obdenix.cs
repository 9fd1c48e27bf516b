/// <summary>
/// Holds a name, age and URL that are fixed by the constructor; the private setters stop callers
/// from changing them.
/// </summary>
public class Obdenix
{
    public Obdenix()
    {
        Name = "Sample Author";
        Age = 34;
        Url = "http://www.sample-author.example";
    }

    public string Name { get; private set; }
    public int Age { get; private set; }
    public string Url { get; private set; }
}
