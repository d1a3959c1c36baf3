/*
 * A timed arrow-key reaction game built on Jypeli. Begin builds the field and a translucent goal
 * band, starts the timers, and loads the images and shape templates. LuoMuoto then drops a random
 * arrow from the top every half second and binds the matching arrow key to TarkistaOsuma, which
 * adds 10 points for an arrow inside the band and otherwise counts a miss. An invisible floor
 * destroys arrows that fall through. Arrow creation stops 7 seconds before the 130-second end,
 * when LopetaPeli shows the score and accuracy from the shared counters.
 */
using Jypeli;

namespace FTS;

/// <summary>
/// Repora oikeaan suuntaan nuolia maaliviivalla!
/// </summary>

public class FTS : PhysicsGame
{
    // Pelialueen määrittely ja kentän luominen
    GameObject _maaliAlue;
    Timer _luontiAjastin;

    // Pelin aikaan liittyvien ominaisuuksien määrittely
    Label _jaljellaOlevanAjanKello;
    double _jaljellaAikaa;

    // Musiikin määrittely
    SoundEffect _taustaMusiikki;

    // Aika ennen pelin loppumista, jolloin uusien nuolten luominen lopetetaan.
    const double _aikaaLopetukseenVikalleNuolelle = 7;

    // Muuttujat osumien ja huteleiden laskemiseen
    // Määritellään pisteet, osumat ja hudit
    private int _pisteet;
    private int _osumat;
    private int _hudit;

    // Muotojen määrittely
    PhysicsObject[] _muodot;

    // Nuolikuvat
    Image[] _nuoliKuvat;

    /// <summary>
    /// Kutsutaan pelin aloittamiseen.
    /// </summary>
    public override void Begin()
    {
        // Hits and misses start at zero, and LaskeTarkkuus divides by their sum when the game
        // ends.
        _osumat = 0;
        _hudit = 0;
        LuoKentta();
        LuoMaaliAlue();
        AsetaPeliAjastin();
        AsetaAjastin();
        NaytaOhjaimet();
        // LataaKuvat must run before AlustaMuodot, which sizes its template array from
        // _nuoliKuvat.
        LataaKuvat();
        AlustaMuodot();

        _taustaMusiikki = Game.LoadSoundEffect("taustamusa");
        _taustaMusiikki.Play();

        PhoneBackButton.Listen(ConfirmExit, "Lopeta peli");
        Keyboard.Listen(Key.Escape, ButtonState.Pressed, ConfirmExit, "Lopeta peli");
    }

    private void LuoKentta()
    {
        Level.CreateBorders();
        Level.Background.Color = Color.Black;
        Camera.ZoomToLevel(-400.0);
        Level.Background.Image = Game.LoadImage("pelintausta");
        Level.Background.FitToLevel();

        // Luodaan lattia
        PhysicsObject lattia = new PhysicsObject(Level.Width, 10);
        lattia.Position = new Vector(0, Level.Bottom - 5);
        lattia.IsVisible = false;
        // The floor still raises collision events but does not push arrows back, so the handler
        // below can remove them.
        lattia.IgnoresCollisionResponse = true;
        Add(lattia);

        // Every arrow that reaches the floor is destroyed here, so its key listener's IsDestroyed
        // check makes later presses do nothing.
        AddCollisionHandler(lattia, delegate(PhysicsObject Lattia, PhysicsObject Shape) {
            Shape.Destroy();
        });
    }

    private void LuoMaaliAlue()
    {
        _maaliAlue = new GameObject(1000, 50);
        _maaliAlue.Color = new Color(0, 100, 0, 0.3);
        // Centered at y = -200 with height 50, the band spans y from -225 to -175 and x from -500
        // to 500.
        _maaliAlue.Position = new Vector(0, -200);
        Add(_maaliAlue);
    }

    private void LataaKuvat()
    {
        // The index order must match the switch in LuoMuoto: 0 up, 1 down, 2 left, 3 right.
        _nuoliKuvat = new Image[4];
        _nuoliKuvat[0] = Game.LoadImage("NuoliYlos");
        _nuoliKuvat[1] = Game.LoadImage("NuoliAlas");
        _nuoliKuvat[2] = Game.LoadImage("NuoliVasemmalle");
        _nuoliKuvat[3] = Game.LoadImage("NuoliOikealle");
    }

    private void AsetaAjastin()
    {
        _luontiAjastin = new Timer();
        _luontiAjastin.Interval = 0.5;
        _luontiAjastin.Timeout += LuoMuoto;
        _luontiAjastin.Start();

        // Ajastin pelin lopettamiselle
        Timer peliPaattyy = new Timer();
        peliPaattyy.Interval = 130;
        peliPaattyy.Timeout += LopetaPeli;
        peliPaattyy.Start();

        // Ajastin nuolten luomisen lopettamiselle ennen pelin loppumista
        Timer luontiLopettaja = new Timer();
        // With a 130-second game, creation stops at 130 - 7 = 123 seconds.
        luontiLopettaja.Interval = peliPaattyy.Interval - _aikaaLopetukseenVikalleNuolelle;
        luontiLopettaja.Timeout += () => _luontiAjastin.Stop();
        luontiLopettaja.Start();
    }

    private void AlustaMuodot()
    {
        _muodot = new PhysicsObject[_nuoliKuvat.Length];
        for (int i = 0; i < _nuoliKuvat.Length; i++) {
            // These templates are never added to the game and only supply size and image for new
            // arrows.
            _muodot[i] = new PhysicsObject(40, 40) { Image = _nuoliKuvat[i] };
        }
    }

    private void AsetaPeliAjastin()
    {
        Timer peliAjastin = new Timer();
        peliAjastin.Interval = 130;
        peliAjastin.Timeout += LopetaPeli;
        peliAjastin.Start();
        // The countdown label starts from the same 130 seconds as the end timer.
        _jaljellaAikaa = peliAjastin.Interval;

        _jaljellaOlevanAjanKello = new Label();
        _jaljellaOlevanAjanKello.Position = new Vector(-750, 475);
        _jaljellaOlevanAjanKello.Color = Color.White;
        Add(_jaljellaOlevanAjanKello);

        Timer jaljellaOlevaAikaAjastin = new Timer();
        jaljellaOlevaAikaAjastin.Interval = 1;
        jaljellaOlevaAikaAjastin.Timeout += PaivitaJaljellaOlevaAika;
        jaljellaOlevaAikaAjastin.Start();
    }

    private void PaivitaJaljellaOlevaAika()
    {
        // The display loses one second per tick, so after 130 ticks it reads 0.0 s.
        _jaljellaAikaa--;
        _jaljellaOlevanAjanKello.Text = "Aika jäljellä: " + _jaljellaAikaa.ToString("0.0") + " s";
    }

    /// <summary>
    /// Luodaan uusi muoto pelissä satunnaisesti
    /// </summary>
    private void LuoMuoto()
    {
        // NextInt(4) yields 0 to 3, one index per arrow direction.
        int i = RandomGen.NextInt(_muodot.Length);

        PhysicsObject shape = new PhysicsObject(_muodot[i].Width, _muodot[i].Height);
        shape.Image = _muodot[i].Image;
        shape.Tag = "shape";

        Key nuolipainike;
        switch (i)
        {
            case 0:
                nuolipainike = Key.Up;
                break;
            case 1:
                nuolipainike = Key.Down;
                break;
            case 2:
                nuolipainike = Key.Left;
                break;
            case 3:
                nuolipainike = Key.Right;
                break;
            default:
                return;
        }

        // Arrows appear at a random x between -200 and 200 on the top edge.
        shape.Position = new Vector(RandomGen.NextDouble(-200, 200), Level.Top);

        // The fall time is the distance divided by 100, and dividing the distance by that time
        // gives a speed of 100 whatever the height. For example, with Level.Top = 400 the distance
        // is 600, the time is 6 and the velocity is (0, -100).
        double putoamisAika = (Level.Top - _maaliAlue.Position.Y) / 100;
        shape.Velocity = new Vector(0, -((Level.Top - _maaliAlue.Position.Y) / putoamisAika));

        Add(shape);

        // Lisätään nuolinäppäimille tapahtumia
        Keyboard.Listen(nuolipainike, ButtonState.Pressed, delegate { if (!shape.IsDestroyed) TarkistaOsuma(shape); }, "Tarkista osuma");

    }

    /// <summary>
    /// Näppäintä painettaessa tarkistetaan oliko nuoli maaliviivalla ja sen mukaan päivitetään muuttujat.
    /// </summary>
    private void TarkistaOsuma(PhysicsObject shape)
    {
        // Only the arrow's center point is tested against the band. A press with the center
        // outside the band counts as a miss and leaves the arrow falling.
        if (_maaliAlue.IsInside(shape.Position)) {
            // Nuoli oli maaliviivalla
            _pisteet += 10;
            _osumat++;
            MessageDisplay.Add("Pisteet: " + _pisteet.ToString());
            shape.Destroy();
        } else {
            // Nuoli ei ollut maaliviivalla
            _hudit++;
        }
    }

    private void LopetaPeli()
    {
        _luontiAjastin.Stop();
        // ClearAll wipes the field before the result label is added.
        ClearAll();

        // Tulostetaan tulokset näytölle
        Label peliYlapalkki = new Label();
        peliYlapalkki.Text = "Peli Päättyi\nPisteesi: " + _pisteet.ToString() + "\nTarkkuus: " + LaskeTarkkuus(_osumat, _hudit).ToString() + "%";
        peliYlapalkki.Position = new Vector(0, 0);
        peliYlapalkki.Color = Color.White;
        Add(peliYlapalkki);
    }

    private void NaytaOhjaimet()
    {
        Label ohjainlista = new Label();
        ohjainlista.Text = "Ohjaimet:\nYlä Nuoli: Ylös\nAla Nuoli: Alas\nVasen Nuoli: Vasemmalle\nOikea Nuoli: Oikealle";
        ohjainlista.Position = new Vector(-750, 400);
        ohjainlista.Color = Color.White;
        Add(ohjainlista);
    }

    /// <summary>
    /// Lasketaan osumatarkkuus prosentteina.
    /// </summary>
    private double LaskeTarkkuus(int osumat, int hudit)
    {
        // Accuracy is hits over all presses, for example 3 hits and 1 miss give 3 / 4 * 100 = 75.
        if ((osumat + hudit) == 0)
        {
            // Jos osuma + hudit on nolla ei voi jakaa, joten tarkkuus on nolla.
            return 0;
        }
        else
        {
            return ((double)osumat / (osumat + hudit)) * 100;
        }
    }
}
