/*
 * Drives the FTS game through the stub's Step in fixed steps, with no real time, and checks its
 * texts, falling shapes, score and final result. xUnit builds a new instance for each test, so
 * each test gets a fresh game that the constructor has already begun. Aja moves game time forward,
 * Nuolet picks out the shapes tagged "shape", and Tulos expects the end screen to hold nothing but
 * one label.
 */
using Jypeli;
using Xunit;

namespace FTS.Tests;

/// <summary>
/// Yksi testi kutakin shared/JOBS.md:n työtä kohden. Peliaika kulkee korvikkeen askelilla.
/// </summary>
public class PeliTestit
{
    readonly FTS _peli = new();

    public PeliTestit() => _peli.Begin();

    // 1/64 s askeleet laskevat ajan tarkasti.
    void Aja(double sekunnit)
    {
        // The loop runs sekunnit * 64 steps, so Aja(0.5) is 32 steps and Aja(124) is 7936 steps.
        for (int i = 0; i < sekunnit * 64; i++) _peli.Step(1.0 / 64);
    }

    PhysicsObject[] Nuolet() => _peli.Objects.OfType<PhysicsObject>().Where(olio => "shape".Equals(olio.Tag)).ToArray();

    /// <summary>
    /// Fails unless exactly one object is left and that object is a Label.
    /// </summary>
    string Tulos() => Assert.IsType<Label>(Assert.Single(_peli.Objects)).Text;

    [Fact]
    public void AloitusNayttaaOhjaimet() =>
        Assert.Contains(_peli.Objects.OfType<Label>(), teksti => teksti.Text?.StartsWith("Ohjaimet:") == true);

    [Fact]
    public void KelloNayttaaJaljellaOlevanAjan()
    {
        Aja(1);
        // The text is built with the current culture, just as the game builds its own, so the
        // decimal separator matches.
        Assert.Contains(_peli.Objects.OfType<Label>(), teksti => teksti.Text == $"Aika jäljellä: {129.0:0.0} s");
    }

    [Fact]
    public void NuoletPutoavatPuolenSekunninValeinSekuntiin123Asti()
    {
        Aja(0.5);
        PhysicsObject nuoli = Assert.Single(Nuolet());
        Assert.Equal(_peli.Level.Top, nuoli.Position.Y);
        Assert.True(nuoli.Velocity.Y < 0);
        Aja(0.5);
        Assert.Equal(2, Nuolet().Length);
        Aja(124);
        // Ylin nuoli on 123 s kohdalla luotu, pudonnut 2 s nopeudella 100.
        Assert.Equal(_peli.Level.Top - 200, Nuolet().Max(olio => olio.Position.Y));
    }

    [Fact]
    public void OsumaJaHuditNakyvatLopputuloksessa()
    {
        Aja(6.5);
        PhysicsObject[] nuolet = Nuolet();
        // Toinen kierros: poistettu nuoli ei enää anna pisteitä eikä hutia.
        for (int kierros = 0; kierros < 2; kierros++)
            foreach (Key nappain in new[] { Key.Up, Key.Down, Key.Left, Key.Right }) _peli.Keyboard.Press(nappain);
        Aja(0.5);
        Assert.Equal(new[] { "Pisteet: 10" }, _peli.MessageDisplay.Messages);
        // The hit is expected to remove the lowest shape.
        Assert.DoesNotContain(nuolet.MinBy(olio => olio.Position.Y), _peli.Objects);
        Aja(123);
        Assert.Equal($"Peli Päättyi\nPisteesi: 10\nTarkkuus: {1.0 / (2 * nuolet.Length - 1) * 100}%", Tulos());
    }

    [Fact]
    public void LattiaPoistaaNuolen()
    {
        Aja(0.5);
        PhysicsObject nuoli = Nuolet()[0];
        Aja(7.5);
        Assert.Contains(nuoli, _peli.Objects);
        Aja(0.5);
        Assert.DoesNotContain(nuoli, _peli.Objects);
    }

    [Fact]
    public void PeliPaattyyIlmanPainalluksiaNollatarkkuuteen()
    {
        Aja(130);
        Assert.Equal("Peli Päättyi\nPisteesi: 0\nTarkkuus: 0%", Tulos());
    }

    [Fact]
    public void EscapeLopettaaVainKyllaVastauksella()
    {
        // One line of input is queued for each Escape press: "e" keeps the game running and "k"
        // ends it.
        Console.SetIn(new StringReader("e\nk\n"));
        _peli.Keyboard.Press(Key.Escape);
        Assert.False(_peli.ExitRequested);
        _peli.Keyboard.Press(Key.Escape);
        Assert.True(_peli.ExitRequested);
    }
}
