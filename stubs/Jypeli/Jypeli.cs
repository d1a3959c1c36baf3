// Jypeli-pelimoottorin korvike: ei Jypelin omaa koodia, vaan pelkät ne osat, joita src/FTS kutsuu.
// Ei ikkunaa, piirtämistä eikä ääntä. Se pitää peliaikaa, ajastimia, liikkuvia olioita,
// törmäyskäsittelijöitä ja näppäimiä, lukee näppäimet konsolista ja kirjoittaa tekstit konsoliin.
using System.Diagnostics;

namespace Jypeli;

/// <summary>
/// Peli: oliot, ajastimet ja ohjaimet. Run ajaa peliä reaaliajassa, Step yhden askeleen peliaikaa.
/// </summary>
public class Game : IDisposable
{
    internal static Game Instance;
    internal readonly List<Timer> Timers = new();
    readonly List<(PhysicsObject Olio, Action<PhysicsObject, PhysicsObject> Kasittelija)> _tormaykset = new();
    readonly Stopwatch _kello = new();

    public Game() => Instance = this;

    public Level Level { get; } = new();
    public Camera Camera { get; } = new();
    public Keyboard Keyboard { get; } = new();
    public PhoneBackButton PhoneBackButton { get; } = new();
    public MessageDisplay MessageDisplay { get; } = new();
    public List<GameObject> Objects { get; } = new();
    public bool ExitRequested { get; private set; }

    public virtual void Begin() { }

    /// <summary>
    /// Kutsuu Beginiä ja ajaa sitten noin 60 askelta sekunnissa, kunnes peli lopetetaan.
    /// </summary>
    public void Run()
    {
        Begin();
        _kello.Start();
        while (!ExitRequested)
        {
            Thread.Sleep(16);
            while (!Console.IsInputRedirected && Console.KeyAvailable && !ExitRequested)
                Keyboard.Press((Key)Console.ReadKey(true).Key);
            Step(_kello.Elapsed.TotalSeconds);
            _kello.Restart();
        }
    }

    /// <summary>
    /// Yksi askel: oliot liikkuvat, törmäykset käsitellään, ajastimet etenevät ja tuhotut poistetaan.
    /// </summary>
    public void Step(double dt)
    {
        foreach (PhysicsObject olio in Objects.OfType<PhysicsObject>())
            olio.Position = new Vector(olio.Position.X + olio.Velocity.X * dt, olio.Position.Y + olio.Velocity.Y * dt);
        foreach (var (olio, kasittelija) in _tormaykset.ToArray())
            foreach (PhysicsObject toinen in Objects.OfType<PhysicsObject>().ToArray())
                if (toinen != olio && olio.Overlaps(toinen)) kasittelija(olio, toinen);
        foreach (Timer ajastin in Timers.ToArray()) ajastin.Advance(dt);
        Objects.RemoveAll(olio => olio.IsDestroyed);
    }

    public void Add(GameObject olio)
    {
        Objects.Add(olio);
        if (olio is Label { Text: not null } teksti) Console.WriteLine(teksti.Text);
    }

    public void AddCollisionHandler(PhysicsObject olio, Action<PhysicsObject, PhysicsObject> kasittelija) => _tormaykset.Add((olio, kasittelija));

    public void ClearAll()
    {
        Objects.Clear();
        _tormaykset.Clear();
        Keyboard.Clear();
        PhoneBackButton.Handlers.Clear();
        Timers.Clear();
    }

    /// <summary>
    /// Kysyy konsolissa, lopetetaanko peli. Pelin aika seisoo vastausta odottaessa.
    /// </summary>
    public void ConfirmExit()
    {
        _kello.Stop();
        Console.Write("Haluatko lopettaa pelin? (k/e) ");
        ExitRequested = Console.ReadLine()?.Trim().ToLower() is "k" or "kyllä";
        _kello.Start();
    }

    /// <summary>
    /// The file is only read to prove that it exists, and the returned Image holds nothing, while
    /// Jypeli loads the picture itself.
    /// </summary>
    public static Image LoadImage(string nimi)
    {
        ReadContent(nimi + ".png");
        return new Image();
    }

    public static SoundEffect LoadSoundEffect(string nimi)
    {
        ReadContent(nimi + ".wav");
        return new SoundEffect(nimi);
    }

    // Puuttuva tiedosto heittää poikkeuksen, joka nimeää sen.
    static byte[] ReadContent(string tiedosto) => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", tiedosto));

    // Ikkunaa ei ole, joten vapautettavaa ei ole.
    public void Dispose() { }
}

public class PhysicsGame : Game { }

public class GameObject
{
    public GameObject(double width, double height)
    {
        Width = width;
        Height = height;
    }

    public Vector Position { get; set; }
    public double Width { get; }
    public double Height { get; }
    public Color Color { get; set; }
    public Image Image { get; set; }
    public bool IsVisible { get; set; } = true;
    public object Tag { get; set; }
    public bool IsDestroyed { get; private set; }

    public bool IsInside(Vector piste) => Math.Abs(piste.X - Position.X) <= Width / 2 && Math.Abs(piste.Y - Position.Y) <= Height / 2;

    internal bool Overlaps(GameObject toinen) => Math.Abs(toinen.Position.X - Position.X) < (Width + toinen.Width) / 2 && Math.Abs(toinen.Position.Y - Position.Y) < (Height + toinen.Height) / 2;

    /// <summary>
    /// Olio poistuu pelistä askeleen lopussa; sen paikka säilyy.
    /// </summary>
    public void Destroy() => IsDestroyed = true;
}

public class PhysicsObject : GameObject
{
    public PhysicsObject(double width, double height) : base(width, height) { }

    public Vector Velocity { get; set; }

    // Korvikkeessa ei ole törmäysvastetta, joten tämä vain muistetaan.
    public bool IgnoresCollisionResponse { get; set; }
}

/// <summary>
/// Teksti kirjoitetaan konsoliin, kun se lisätään peliin ja aina kun se muuttuu pelissä ollessaan.
/// </summary>
public class Label : GameObject
{
    string _teksti;

    public Label() : base(0, 0) { }

    public string Text
    {
        get => _teksti;
        set
        {
            _teksti = value;
            if (Game.Instance.Objects.Contains(this)) Console.WriteLine(value);
        }
    }
}

/// <summary>
/// Laukaisee Timeoutin Intervalin välein pelin aikaa, kunnes se pysäytetään.
/// </summary>
public class Timer
{
    double _kulunut;

    public double Interval { get; set; }
    public event Action Timeout;

    public void Start()
    {
        if (!Game.Instance.Timers.Contains(this)) Game.Instance.Timers.Add(this);
    }

    public void Stop() => Game.Instance.Timers.Remove(this);

    internal void Advance(double dt)
    {
        _kulunut += dt;
        while (_kulunut >= Interval && Game.Instance.Timers.Contains(this))
        {
            _kulunut -= Interval;
            Timeout?.Invoke();
        }
    }
}

/// <summary>
/// Kenttä: 1000 leveä ja 800 korkea, keskellä origo.
/// </summary>
public class Level
{
    public double Width => 1000;
    public double Top => 400;
    public double Bottom => -400;
    public Background Background { get; } = new();

    // Korvikkeessa ei ole törmäysvastetta, joten reunat eivät muuttaisi mitään.
    public void CreateBorders() { }
}

public class Background
{
    public Color Color { get; set; }
    public Image Image { get; set; }

    // Piirtämistä ei ole.
    public void FitToLevel() { }
}

public class Camera
{
    // Piirtämistä ei ole.
    public void ZoomToLevel(double reunus) { }
}

public class Keyboard
{
    // Tilaa ei pidetä: korvikkeessa painallus on ainoa tila.
    readonly List<(Key Nappain, Action Kasittelija)> _kuuntelijat = new();

    /// <summary>
    /// The state and help text are ignored here, so every press calls the handler, while Jypeli
    /// tells pressed, held and released keys apart.
    /// </summary>
    public void Listen(Key nappain, ButtonState tila, Action kasittelija, string ohje) => _kuuntelijat.Add((nappain, kasittelija));

    /// <summary>
    /// Painaa näppäintä: kutsuu sen kuuntelijat.
    /// </summary>
    public void Press(Key nappain)
    {
        foreach (var kuuntelija in _kuuntelijat.ToArray())
            if (kuuntelija.Nappain == nappain) kuuntelija.Kasittelija();
    }

    internal void Clear() => _kuuntelijat.Clear();
}

/// <summary>
/// Puhelinta ei ole: käsittelijä pidetään, mutta työpöydällä mikään ei paina nappia. Escape vie samaan kysymykseen.
/// </summary>
public class PhoneBackButton
{
    internal readonly List<Action> Handlers = new();

    public void Listen(Action kasittelija, string ohje) => Handlers.Add(kasittelija);
}

public class MessageDisplay
{
    public List<string> Messages { get; } = new();

    public void Add(string viesti)
    {
        Messages.Add(viesti);
        Console.WriteLine(viesti);
    }
}

public class Image { }

/// <summary>
/// Äänilaitetta ei ole: Play kertoo konsolissa, että ääni soi.
/// </summary>
public class SoundEffect
{
    readonly string _nimi;

    internal SoundEffect(string nimi) => _nimi = nimi;

    public void Play() => Console.WriteLine("Ääni soi: " + _nimi);
}

public static class RandomGen
{
    public static int NextInt(int max) => Random.Shared.Next(max);

    public static double NextDouble(double min, double max) => min + Random.Shared.NextDouble() * (max - min);
}

public readonly record struct Vector(double X, double Y);

public readonly record struct Color(double Red, double Green, double Blue, double Alpha)
{
    public static readonly Color Black = new(0, 0, 0, 1);
    public static readonly Color White = new(255, 255, 255, 1);
}

// Arvot ovat konsolin näppäinten arvot, joten konsolista luettu näppäin muuntuu suoraan.
public enum Key { Up = (int)ConsoleKey.UpArrow, Down = (int)ConsoleKey.DownArrow, Left = (int)ConsoleKey.LeftArrow, Right = (int)ConsoleKey.RightArrow, Escape = (int)ConsoleKey.Escape }

public enum ButtonState { Pressed }
