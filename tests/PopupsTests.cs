/*
 * Drives level 1 through scripted command lists and checks four things: the teacher's
 * questionnaire, the sign's popup, the campfire that appears at night and the instructions panel
 * that pauses play. Each test builds a GameRun and sends commands through Play. Unless told to
 * keep the panel, Play first adds the commands that close it. The test then reads the captured
 * text output, the screens taken from it and the server state the run recorded. The assertions
 * take screens[i] as the i-th show command, so adding or removing a show shifts every later index.
 */
using System.Text.Json.Nodes;

/// <summary>Level 1's questionnaire, instruction zone, night-only campfire and instructions panel, played as
/// `./play GarsaTo_Dev_Level1` does by a signed-in user.</summary>
public class PopupsTests
{
    /// <summary>Plays the level; unless `keepInstructions`, first closes the instructions panel that pauses it at two seconds.</summary>
    static string Play(GameRun run, bool keepInstructions, params string[] commands) =>
        run.PlaySignedIn("GarsaTo_Dev_Level1", (keepInstructions ? commands : GameRun.CloseInstructions.Concat(commands)).ToArray());

    [Fact]
    public void TheTeacherAsksTheQuestionnaireOncePostingEachAnswerThenTalks()
    {
        using var run = new GameRun();
        // The first show catches the intro. The second catches question 1 after a Continue click
        // with nothing chosen, where Continue must still be disabled. The arrow, NoButton and
        // Continue steps after it give the answers checked as posts 0 and 1.
        var commands = new List<string> { "goto Teacher", "key Interact", "wait 0.6", "show", "key Space", "wait 0.6",
            "click QuestionContinueButton", "key Space", "wait 0.6", "show", "key LeftArrow", "wait 0.6", "key Space", "wait 0.6",
            "click NoButton", "wait 0.6", "click QuestionContinueButton", "wait 0.6" };
        // Nine rounds, i from 3 to 11, move to an answer and confirm it. With the two questions
        // answered above, that makes eleven single-answer posts before the two multiple-choice
        // ones, 13 in all.
        for (int i = 3; i <= 11; i++) commands.AddRange(new[] { "key RightArrow", "wait 0.6", "key Space", "wait 0.6" });
        // Key A picks option A of question 12, and OptionDButton answers question 13. Holding Left
        // then moves the player away so the second Interact starts a new talk. That talk must show
        // no intro.
        commands.AddRange(new[] { "show", "key A", "key Space", "wait 0.6", "click OptionDButton", "click MultipleContinueButton", "wait 1",
            "hold Left 0.25", "where", "goto Teacher", "key Interact", "wait 1", "show" });
        var output = Play(run, false, commands.ToArray());
        var screens = GameRun.Screens(output);
        Assert.Contains("text IntroTitle: Cuestionario sobre el dinero\ntext IntroDescription: Responde con sinceridad: no hay respuestas buenas ni malas.\n" +
            "text IntroTime: Toma alrededor de 5 minutos", screens[0]);
        // Continue with no answer yet stays on the first question
        Assert.Contains("text QuestionTitle: Pregunta #1", screens[1]);
        Assert.Contains("button QuestionContinueButton (disabled)", screens[1]);
        Assert.Contains("text MultipleTitle: Pregunta #12\ntext MultipleDescription: ¿Para qué sirve el dinero?\nbutton OptionAButton\n" +
            "text OptionA: Para comprar lo que necesitamos", screens[2]);
        // Splitting on the conversation tag and skipping the text before the first one leaves one
        // piece per occurrence. Single therefore means the teacher's conversation was logged
        // exactly once.
        Assert.Single(output.Split("[conversation] Profesora").Skip(1));
        Assert.Matches(@"> where\nplayer: \(-10\.\d\d, -6\.00\)", output);
        Assert.DoesNotContain("Intro", screens[3]);
        // The server state holds a single record, and each post carries one response. Post index n
        // is therefore the answer to question n + 1.
        var posts = ((JsonObject)run.State["records"]).Single().Value["questionnaires"].AsArray();
        Assert.Equal(13, posts.Count);
        var answers = posts.Select(p => ((string)p["body"]["responses"].AsArray().Single()["question"], (string)p["body"]["responses"][0]["answer"])).ToList();
        Assert.Equal(("receives_money_from_parents_or_guardian", "Yes"), answers[0]);
        Assert.Equal(("involves_parents_or_guardian_in_purchases", "No"), answers[1]);
        Assert.Equal(("avoids_spending", "No"), answers[10]);
        Assert.Equal(("understands_money_function", "A"), answers[11]);
        Assert.Equal(("emergency_financial", "D"), answers[12]);
        Assert.NotNull(posts[0]["body"]["save_id"]);
    }

    [Fact]
    public void AnAnswerChangedJustBeforeContinueIsTheOneSentAndTheNextQuestionWaitsForItsOwn()
    {
        using var run = new GameRun();
        // Question 1 is answered with LeftArrow, changed with RightArrow and confirmed at once.
        // The following Space presses reach question 2, whose Continue stays disabled until it
        // gets its own answer.
        var screens = GameRun.Screens(Play(run, false, "goto Teacher", "key Interact", "wait 0.6", "key Space", "wait 0.6", "key LeftArrow", "wait 0.6",
            "key RightArrow", "key Space", "wait 0.6", "key Space", "wait 0.6", "show"));
        Assert.Contains("text QuestionTitle: Pregunta #2", screens[0]);
        Assert.Contains("button QuestionContinueButton (disabled)", screens[0]);
        var post = ((JsonObject)run.State["records"]).Single().Value["questionnaires"].AsArray().Single()["body"]["responses"][0];
        Assert.Equal(("receives_money_from_parents_or_guardian", "No"), ((string)post["question"], (string)post["answer"]));
    }

    [Fact]
    public void TheSignShowsItsPopupWhileThePlayerIsInside()
    {
        using var run = new GameRun();
        // Three shows: before moving, while standing on the sign and after walking to the bed.
        var screens = GameRun.Screens(Play(run, false, "show", "goto TeacherSign", "show", "goto Bed", "show"));
        Assert.DoesNotContain("TeacherSignPopupText", screens[0]);
        Assert.Contains("text TeacherSignPopupText: Habla con la profesora (Interactuar) para responder el cuestionario.", screens[1]);
        Assert.DoesNotContain("TeacherSignPopupText", screens[2]);
    }

    [Fact]
    public void TheCampfireIsThereOnlyAtNight()
    {
        using var run = new GameRun();
        // The where after 657 seconds still lacks the campfire and the one two seconds later has
        // it, so night begins in between.
        var output = Play(run, false, "where", "wait 657", "where", "wait 2", "where", "goto CampfireZone", "show");
        // Each where's listing is cut at the next echoed command, which starts with a newline and
        // "> ". Each entry therefore holds only that where's lines.
        var wheres = output.Split("> where").Skip(1).Select(w => w.Substring(0, w.IndexOf("\n> ", StringComparison.Ordinal))).ToArray();
        Assert.DoesNotContain("CampfireZone", wheres[0]);
        Assert.DoesNotContain("CampfireZone", wheres[1]);
        Assert.Contains("CampfireZone: (10.00, 8.00)", wheres[2]);
        var screen = GameRun.Screens(output).Single();
        Assert.Contains("image DayNightIcon: night", screen);
        Assert.Contains("text CampfirePopupText: Es de noche: duerme en tu cama para guardar la partida.", screen);
    }

    [Fact]
    public void TheInstructionsPanelPausesTheLevelAtTwoSecondsUntilClosed()
    {
        using var run = new GameRun();
        // keepInstructions is true, so the panel opens by itself at two seconds, and the shows at
        // 1.9 and 2.1 seconds fall on either side of it. While it is up, holding Left and waiting
        // must leave the player at the origin and the clock unchanged. After closing it, the same
        // hold moves the player to about x = -1.
        var output = Play(run, true, "wait 1.9", "show", "wait 0.2", "show", "hold Left 0.5", "wait 3", "where", "show",
            "click CloseInstructionsButton", "hold Left 0.25", "where", "wait 1", "show");
        var screens = GameRun.Screens(output);
        Assert.DoesNotContain("Instructions", screens[0]);
        Assert.Contains("text InstructionsTitle: Instrucciones", screens[1]);
        Assert.Contains("button CloseInstructionsButton", screens[1]);
        Assert.Contains("> where\nplayer: (0.00, 0.00)", output);
        // the clock stood still while the panel was shown
        Assert.Equal(Clock(screens[1]), Clock(screens[2]));
        Assert.Contains("text InstructionsTitle: Instrucciones", screens[2]);
        Assert.Matches(@"> where\nplayer: \(-1\.\d\d, 0\.00\)", output);
        Assert.DoesNotContain("Instructions", screens[3]);
        Assert.NotEqual(Clock(screens[2]), Clock(screens[3]));
    }

    /// <summary>
    /// Returns the text after "TimeText: " up to the line end, since .* stops at a newline. It
    /// returns an empty string when the screen has no clock, so two screens without one would
    /// compare equal.
    /// </summary>
    static string Clock(string screen) => System.Text.RegularExpressions.Regex.Match(screen, "TimeText: (.*)").Groups[1].Value;
}
