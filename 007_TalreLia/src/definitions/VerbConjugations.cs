/*
 * Builds a lookup table from numeric conjugation IDs to VerbConjugation objects for French model
 * verbs, and serves lookups and conjugation requests from it. Each private builder holds one model
 * verb's forms as labelled text lines and hands them to BuildAllConj. BuildAllConj reads the
 * sections in a fixed order and splits each on single spaces. It finds, via getFixedWordLength,
 * how many leading letters every form shares with the base word after TextTool.RemoveAccentuation.
 * It cuts those letters off, widens some line lengths by repeating entries, and constructs a
 * VerbConjugation. The dictionary sits in one static field guarded by a lock, and the first lookup
 * builds it if Init has not run. Conjugate and getBaseWord look an ID up there and leave the rest
 * to VerbConjugation.
 */
using TalreLia.tools;

namespace TalreLia.definitions;

/// <summary>
/// Holds only static members, so callers never create instances. The builder methods are private
/// and are called only from BuildConjugations, so adding a model verb means writing a builder and
/// registering its ID in that initializer.
/// </summary>
public class VerbConjugations
{
    /// <summary>
    /// Lock object shared by Init and GetInitConjugations. It keeps two threads from building the
    /// table at once and makes the null check and the build a single step.
    /// </summary>
    private static readonly object SyncLock = new();

    /// <summary>
    /// Table keyed by conjugation ID. It stays null until the first Init, and each Init replaces it
    /// with a newly built dictionary instead of editing the old one. Nothing in this class mutates
    /// a dictionary once it has been assigned here.
    /// </summary>
    private static Dictionary<int, VerbConjugation> conjugations;

    /// <summary>
    /// Builds every model table and installs the result. It can be called at startup to pay the
    /// build cost up front, or again later to rebuild. Without it, the first lookup triggers the
    /// same build.
    /// </summary>
    public static void Init()
    {
        // The whole build runs inside the lock, so a concurrent GetInitConjugations waits instead
        // of racing it. The field is assigned only after BuildConjugations has returned a complete
        // dictionary, so an exception from any builder leaves the field as it was.
        lock (SyncLock)
        {
            conjugations = BuildConjugations();
        }
    }

    /// <summary>
    /// Lazy accessor behind every lookup: it returns the table and builds it first when no Init has
    /// happened yet.
    /// </summary>
    private static Dictionary<int, VerbConjugation> GetInitConjugations()
    {
        lock (SyncLock)
        {
            // Checked under the lock so that two first callers do not both build; the second one
            // to enter finds the field already set and skips the build.
            if (conjugations == null)
            {
                // Init takes SyncLock again on the same thread. A C# lock can be re-entered by the
                // thread that already holds it, so this nested call does not block.
                Init();
            }
        }

        // The field is read after the lock is released, so the value returned is whatever
        // dictionary the field holds at that moment. That is the one just built unless another
        // Init ran in between.
        return conjugations;
    }

    /// <summary>
    /// Runs every builder eagerly and collects the results into a new dictionary. Any exception
    /// thrown while building one model propagates out of Init or GetInitConjugations, and no
    /// partial table is installed.
    /// </summary>
    private static Dictionary<int, VerbConjugation> BuildConjugations()
    {
        // IDs are not contiguous: there are gaps such as 3 to 9, 26 and 32 to 34. The high IDs
        // 210, 215 and 225 hold models whose forms sit in a Défectif line. A collection
        // initializer calls Add, so listing an ID twice would throw ArgumentException when the
        // table is built.
        return new Dictionary<int, VerbConjugation>
        {
            { 1, build1Conj() },
            { 2, build2Conj() },
            { 10, build10Conj() },
            { 11, build11Conj() },
            { 12, build12Conj() },
            { 13, build13Conj() },
            { 14, build14Conj() },
            { 15, build15Conj() },
            { 16, build16Conj() },
            { 17, build17Conj() },
            { 18, build18Conj() },
            { 19, build19Conj() },
            { 20, build20Conj() },
            { 21, build21Conj() },
            { 22, build22Conj() },
            { 23, build23Conj() },
            { 24, build24Conj() },
            { 25, build25Conj() },
            { 27, build27Conj() },
            { 28, build28Conj() },
            { 29, build29Conj() },
            { 30, build30Conj() },
            { 31, build31Conj() },
            { 35, build35Conj() },
            { 36, build36Conj() },
            { 37, build37Conj() },
            { 40, build40Conj() },
            { 41, build41Conj() },
            { 42, build42Conj() },
            { 43, build43Conj() },
            { 44, build44Conj() },
            { 45, build45Conj() },
            { 46, build46Conj() },
            { 47, build47Conj() },
            { 48, build48Conj() },
            { 49, build49Conj() },
            { 50, build50Conj() },
            { 51, build51Conj() },
            { 52, build52Conj() },
            { 53, build53Conj() },
            { 54, build54Conj() },
            { 60, build60Conj() },
            { 61, build61Conj() },
            { 62, build62Conj() },
            { 63, build63Conj() },
            { 64, build64Conj() },
            { 70, build70Conj() },
            { 71, build71Conj() },
            { 72, build72Conj() },
            { 73, build73Conj() },
            { 74, build74Conj() },
            { 75, build75Conj() },
            { 76, build76Conj() },
            { 77, build77Conj() },
            { 78, build78Conj() },
            { 79, build79Conj() },
            { 80, build80Conj() },
            { 81, build81Conj() },
            { 82, build82Conj() },
            { 83, build83Conj() },
            { 84, build84Conj() },
            { 85, build85Conj() },
            { 86, build86Conj() },
            { 90, build90Conj() },
            { 91, build91Conj() },
            { 92, build92Conj() },
            { 93, build93Conj() },
            { 94, build94Conj() },
            { 95, build95Conj() },
            { 96, build96Conj() },
            { 97, build97Conj() },
            { 98, build98Conj() },
            { 100, build100Conj() },
            { 101, build101Conj() },
            { 102, build102Conj() },
            { 103, build103Conj() },
            { 104, build104Conj() },
            { 106, build106Conj() },
            { 107, build107Conj() },
            { 108, build108Conj() },
            { 109, build109Conj() },
            { 110, build110Conj() },
            { 111, build111Conj() },
            { 112, build112Conj() },
            { 113, build113Conj() },
            { 120, build120Conj() },
            { 121, build121Conj() },
            { 122, build122Conj() },
            { 123, build123Conj() },
            { 124, build124Conj() },
            { 125, build125Conj() },
            { 126, build126Conj() },
            { 127, build127Conj() },
            { 128, build128Conj() },
            { 129, build129Conj() },
            { 130, build130Conj() },
            { 131, build131Conj() },
            { 132, build132Conj() },
            { 133, build133Conj() },
            { 134, build134Conj() },
            { 135, build135Conj() },
            { 136, build136Conj() },
            { 137, build137Conj() },
            { 138, build138Conj() },
            { 139, build139Conj() },
            { 140, build140Conj() },
            { 141, build141Conj() },
            { 143, build143Conj() },
            { 144, build144Conj() },
            { 145, build145Conj() },
            { 146, build146Conj() },
            { 210, build210Conj() },
            { 215, build215Conj() },
            { 225, build225Conj() }
        };
    }

    /// <summary>
    /// Returns the model for one ID, building the dictionary on first use. An ID with no entry,
    /// such as 3 or 26, makes the dictionary indexer throw KeyNotFoundException; nothing here turns
    /// that into null.
    /// </summary>
    public static VerbConjugation getConjugation(int conjugationID)
    {
        return GetInitConjugations()[conjugationID];
    }

    /// <summary>
    /// Model for être. SUIS already differs from ÊTRE at the first letter, so the shared prefix is
    /// 0 and every form is stored whole. The six-form present indicative is copied as is. The
    /// five-form imperfect, passé simple and conditional have their first entry doubled (ÉTAIS,
    /// ÉTAIS, ÉTAIT, ...). The five-form present subjunctive repeats its first entry in third place
    /// (SOIS, SOIT, SOIS, ...).
    /// </summary>
    private static VerbConjugation build1Conj()
    {
        var rawConjugation =
            "Infinitif : ÊTRE\n" +
            "Indicatif présent : SUIS ES EST SOMMES ÊTES SONT\n" +
            "Indicatif imparfait : ÉTAIS ÉTAIT ÉTIONS ÉTIEZ ÉTAIENT\n" +
            "Indicatif futur simple : SERAI SERAS SERA SERONS SEREZ SERONT\n" +
            "Indicatif passé simple : FUS FUT FÛMES FÛTES FURENT\n" +
            "Subjonctif présent : SOIS SOIT SOYONS SOYEZ SOIENT\n" +
            "Subjonctif imparfait : FUSSE FUSSES FÛT FUSSIONS FUSSIEZ FUSSENT\n" +
            "Conditionnel présent : SERAIS SERAIT SERIONS SERIEZ SERAIENT\n" +
            "Impératif : SUIS SOYONS SOYEZ\n" +
            "Participe présent : ÉTANT\n" +
            "Participe passé : ÉTÉ\n";

        return BuildAllConj("être", rawConjugation);
    }

    /// <summary>
    /// Model for avoir. The prefix scan drops from 5 to 1 on AI, where only A matches AVOIR, and to
    /// 0 on ONT, so forms are stored whole. The present indicative and present subjunctive list six
    /// forms and pass through unchanged. The five-form imperfect, passé simple and conditional are
    /// widened to six, and the past participle keeps four forms.
    /// </summary>
    private static VerbConjugation build2Conj()
    {
        var rawConjugation =
            "Infinitif : AVOIR\n" +
            "Indicatif présent : AI AS A AVONS AVEZ ONT\n" +
            "Indicatif imparfait : AVAIS AVAIT AVIONS AVIEZ AVAIENT\n" +
            "Indicatif futur simple : AURAI AURAS AURA AURONS AUREZ AURONT\n" +
            "Indicatif passé simple : EUS EUT EÛMES EÛTES EURENT\n" +
            "Subjonctif présent : AIE AIES AIT AYONS AYEZ AIENT\n" +
            "Subjonctif imparfait : EUSSE EUSSES EÛT EUSSIONS EUSSIEZ EUSSENT\n" +
            "Conditionnel présent : AURAIS AURAIT AURIONS AURIEZ AURAIENT\n" +
            "Impératif : AIE AYONS AYEZ\n" +
            "Participe présent : AYANT\n" +
            "Participe passé : EU EUS EUE EUES\n";

        return BuildAllConj("avoir", rawConjugation);
    }

    /// <summary>
    /// Model for aimer, and the clearest worked case of the prefix scan. AIMER against itself keeps
    /// 5, AIME cuts it to its length 4, and AIMONS differs at index 3 (O against E), leaving 3.
    /// With AIM removed, the six-form passé simple AIMAI to AIMÈRENT becomes the endings AI, AS, A,
    /// ÂMES, ÂTES, ÈRENT.
    /// </summary>
    private static VerbConjugation build10Conj()
    {
        var rawConjugation =
            "Infinitif : AIMER\n" +
            "Indicatif présent : AIME AIMES AIMONS AIMEZ AIMENT\n" +
            "Indicatif imparfait : AIMAIS AIMAIT AIMIONS AIMIEZ AIMAIENT\n" +
            "Indicatif futur simple : AIMERAI AIMERAS AIMERA AIMERONS AIMEREZ AIMERONT\n" +
            "Indicatif passé simple : AIMAI AIMAS AIMA AIMÂMES AIMÂTES AIMÈRENT\n" +
            "Subjonctif présent : AIME AIMES AIMIONS AIMIEZ AIMENT\n" +
            "Subjonctif imparfait : AIMASSE AIMASSES AIMÂT AIMASSIONS AIMASSIEZ AIMASSENT\n" +
            "Conditionnel présent : AIMERAIS AIMERAIT AIMERIONS AIMERIEZ AIMERAIENT\n" +
            "Impératif : AIME AIMONS AIMEZ\n" +
            "Participe présent : AIMANT\n" +
            "Participe passé : AIMÉ AIMÉS AIMÉE AIMÉES\n";

        return BuildAllConj("aimer", rawConjugation);
    }

    /// <summary>
    /// Model for semer. Every line after the first starts with spaces inside the literal. This does
    /// not disturb BuildAllConj, because it slices from just after the label that IndexOf finds,
    /// not from the start of the line. The line shapes match aimer: five forms for the present,
    /// imperfect, present subjunctive and conditional, and six for the future, passé simple and
    /// imperfect subjunctive.
    /// </summary>
    private static VerbConjugation build11Conj()
    {
        var rawConjugation =
            "Infinitif : SEMER\n" +
            "        Indicatif présent : SÈME SÈMES SEMONS SEMEZ SÈMENT\n" +
            "        Indicatif imparfait : SEMAIS SEMAIT SEMIONS SEMIEZ SEMAIENT\n" +
            "        Indicatif futur simple : SÈMERAI SÈMERAS SÈMERA SÈMERONS SÈMEREZ SÈMERONT\n" +
            "        Indicatif passé simple : SEMAI SEMAS SEMA SEMÂMES SEMÂTES SEMÈRENT\n" +
            "        Subjonctif présent : SÈME SÈMES SEMIONS SEMIEZ SÈMENT\n" +
            "        Subjonctif imparfait : SEMASSE SEMASSES SEMÂT SEMASSIONS SEMASSIEZ SEMASSENT\n" +
            "        Conditionnel présent : SÈMERAIS SÈMERAIT SÈMERIONS SÈMERIEZ SÈMERAIENT\n" +
            "        Impératif : SÈME SEMONS SEMEZ\n" +
            "        Participe présent : SEMANT\n" +
            "        Participe passé : SEMÉ SEMÉS SEMÉE SEMÉES\n";

        return BuildAllConj("semer", rawConjugation);
    }

    /// <summary>
    /// Model for céder, with two spellings kept side by side. The twelve-form future is copied in
    /// order as two runs of six. The ten-form conditional becomes twelve slots because BuildAllConj
    /// doubles the first entry of each five-form run (CÉDERAIS twice, then CÈDERAIS twice). Each
    /// run must stay on its physical line, since a section ends at its first newline.
    /// </summary>
    private static VerbConjugation build12Conj()
    {
        var rawConjugation =
            "Infinitif : CÉDER\n" +
            "Indicatif présent : CÈDE CÈDES CÉDONS CÉDEZ CÈDENT\n" +
            "Indicatif imparfait : CÉDAIS CÉDAIT CÉDIONS CÉDIEZ CÉDAIENT\n" +
            "Indicatif futur simple : CÉDERAI CÉDERAS CÉDERA CÉDERONS CÉDEREZ CÉDERONT CÈDERAI CÈDERAS CÈDERA CÈDERONS CÈDEREZ CÈDERONT\n" +
            "Indicatif passé simple : CÉDAI CÉDAS CÉDA CÉDÂMES CÉDÂTES CÉDÈRENT\n" +
            "Subjonctif présent : CÈDE CÈDES CÉDIONS CÉDIEZ CÈDENT\n" +
            "Subjonctif imparfait : CÉDASSE CÉDASSES CÉDÂT CÉDASSIONS CÉDASSIEZ CÉDASSENT\n" +
            "Conditionnel présent : CÉDERAIS CÉDERAIT CÉDERIONS CÉDERIEZ CÉDERAIENT CÈDERAIS CÈDERAIT CÈDERIONS CÈDERIEZ CÈDERAIENT\n" +
            "Impératif : CÈDE CÉDONS CÉDEZ\n" +
            "Participe présent : CÉDANT\n" +
            "Participe passé : CÉDÉ CÉDÉS CÉDÉE CÉDÉES\n";

        return BuildAllConj("céder", rawConjugation);
    }

    /// <summary>
    /// Model for placer. Forms with a cedilla, such as PLAÇONS and PLAÇAIS, are compared with
    /// PLACER only after TextTool.RemoveAccentuation, so how far the stripped prefix reaches
    /// depends on that call. The line shapes are the usual five forms for present, imperfect,
    /// present subjunctive and conditional, and six for future, passé simple and imperfect
    /// subjunctive.
    /// </summary>
    private static VerbConjugation build13Conj()
    {
        var rawConjugation =
            "Infinitif : PLACER\n" +
            "Indicatif présent : PLACE PLACES PLAÇONS PLACEZ PLACENT\n" +
            "Indicatif imparfait : PLAÇAIS PLAÇAIT PLACIONS PLACIEZ PLAÇAIENT\n" +
            "Indicatif futur simple : PLACERAI PLACERAS PLACERA PLACERONS PLACEREZ PLACERONT\n" +
            "Indicatif passé simple : PLAÇAI PLAÇAS PLAÇA PLAÇÂMES PLAÇÂTES PLACÈRENT\n" +
            "Subjonctif présent : PLACE PLACES PLACIONS PLACIEZ PLACENT\n" +
            "Subjonctif imparfait : PLAÇASSE PLAÇASSES PLAÇÂT PLAÇASSIONS PLAÇASSIEZ PLAÇASSENT\n" +
            "Conditionnel présent : PLACERAIS PLACERAIT PLACERIONS PLACERIEZ PLACERAIENT\n" +
            "Impératif : PLACE PLAÇONS PLACEZ\n" +
            "Participe présent : PLAÇANT\n" +
            "Participe passé : PLACÉ PLACÉS PLACÉE PLACÉES\n";

        return BuildAllConj("placer", rawConjugation);
    }

    /// <summary>
    /// Model for rapiécer, built like céder. Its twelve-form future holds the É run and then the È
    /// run and is copied straight, and its ten-form conditional is widened to twelve. The present
    /// indicative and present subjunctive keep five forms and are widened to six in the usual way.
    /// </summary>
    private static VerbConjugation build14Conj()
    {
        var rawConjugation =
            "Infinitif : RAPIÉCER\n" +
            "Indicatif présent : RAPIÈCE RAPIÈCES RAPIÉÇONS RAPIÉCEZ RAPIÈCENT\n" +
            "Indicatif imparfait : RAPIÉÇAIS RAPIÉÇAIT RAPIÉCIONS RAPIÉCIEZ RAPIÉÇAIENT\n" +
            "Indicatif futur simple : RAPIÉCERAI RAPIÉCERAS RAPIÉCERA RAPIÉCERONS RAPIÉCEREZ RAPIÉCERONT RAPIÈCERAI RAPIÈCERAS RAPIÈCERA RAPIÈCERONS RAPIÈCEREZ RAPIÈCERONT\n" +
            "Indicatif passé simple : RAPIÉÇAI RAPIÉÇAS RAPIÉÇA RAPIÉÇÂMES RAPIÉÇÂTES RAPIÉCÈRENT\n" +
            "Subjonctif présent : RAPIÈCE RAPIÈCES RAPIÉCIONS RAPIÉCIEZ RAPIÈCENT\n" +
            "Subjonctif imparfait : RAPIÉÇASSE RAPIÉÇASSES RAPIÉÇÂT RAPIÉÇASSIONS RAPIÉÇASSIEZ RAPIÉÇASSENT\n" +
            "Conditionnel présent : RAPIÉCERAIS RAPIÉCERAIT RAPIÉCERIONS RAPIÉCERIEZ RAPIÉCERAIENT RAPIÈCERAIS RAPIÈCERAIT RAPIÈCERIONS RAPIÈCERIEZ RAPIÈCERAIENT\n" +
            "Impératif : RAPIÈCE RAPIÉÇONS RAPIÉCEZ\n" +
            "Participe présent : RAPIÉÇANT\n" +
            "Participe passé : RAPIÉCÉ RAPIÉCÉS RAPIÉCÉE RAPIÉCÉES\n";

        return BuildAllConj("rapiécer", rawConjugation);
    }

    /// <summary>
    /// Model for nier, a short worked case. NIE cuts the prefix to 3, then NIONS differs at index 2
    /// (O against E), leaving 2. Later forms such as NIÉ or NIÂMES are compared only on N and I, so
    /// their accents never enter the scan. The semicolon on its own line only closes the
    /// concatenation.
    /// </summary>
    private static VerbConjugation build15Conj()
    {
        var rawConjugation =
                "Infinitif : NIER\n" +
                "Indicatif présent : NIE NIES NIONS NIEZ NIENT\n" +
                "Indicatif imparfait : NIAIS NIAIT NIIONS NIIEZ NIAIENT\n" +
                "Indicatif futur simple : NIERAI NIERAS NIERA NIERONS NIEREZ NIERONT\n" +
                "Indicatif passé simple : NIAI NIAS NIA NIÂMES NIÂTES NIÈRENT\n" +
                "Subjonctif présent : NIE NIES NIIONS NIIEZ NIENT\n" +
                "Subjonctif imparfait : NIASSE NIASSES NIÂT NIASSIONS NIASSIEZ NIASSENT\n" +
                "Conditionnel présent : NIERAIS NIERAIT NIERIONS NIERIEZ NIERAIENT\n" +
                "Impératif : NIE NIONS NIEZ\n" +
                "Participe présent : NIANT\n" +
                "Participe passé : NIÉ NIÉS NIÉE NIÉES\n"
            ;

        return BuildAllConj("nier", rawConjugation);
    }

    /// <summary>
    /// Model for créer. CRÉÉ and CRÉERAI contain É, but the prefix scan compares only letters below
    /// the current bound, and only after TextTool.RemoveAccentuation. Every conjugated line follows
    /// the five-or-six pattern of aimer.
    /// </summary>
    private static VerbConjugation build16Conj()
    {
        var rawConjugation =
            "Infinitif : CRÉER\n" +
            "Indicatif présent : CRÉE CRÉES CRÉONS CRÉEZ CRÉENT\n" +
            "Indicatif imparfait : CRÉAIS CRÉAIT CRÉIONS CRÉIEZ CRÉAIENT\n" +
            "Indicatif futur simple : CRÉERAI CRÉERAS CRÉERA CRÉERONS CRÉEREZ CRÉERONT\n" +
            "Indicatif passé simple : CRÉAI CRÉAS CRÉA CRÉÂMES CRÉÂTES CRÉÈRENT\n" +
            "Subjonctif présent : CRÉE CRÉES CRÉIONS CRÉIEZ CRÉENT\n" +
            "Subjonctif imparfait : CRÉASSE CRÉASSES CRÉÂT CRÉASSIONS CRÉASSIEZ CRÉASSENT\n" +
            "Conditionnel présent : CRÉERAIS CRÉERAIT CRÉERIONS CRÉERIEZ CRÉERAIENT\n" +
            "Impératif : CRÉE CRÉONS CRÉEZ\n" +
            "Participe présent : CRÉANT\n" +
            "Participe passé : CRÉÉ CRÉÉS CRÉÉE CRÉÉES\n";

        return BuildAllConj("créer", rawConjugation);
    }

    private static VerbConjugation build17Conj()
    {
        var rawConjugation =
            "Infinitif : NAGER\n" +
            "Indicatif présent : NAGE NAGES NAGEONS NAGEZ NAGENT\n" +
            "Indicatif imparfait : NAGEAIS NAGEAIT NAGIONS NAGIEZ NAGEAIENT\n" +
            "Indicatif futur simple : NAGERAI NAGERAS NAGERA NAGERONS NAGEREZ NAGERONT\n" +
            "Indicatif passé simple : NAGEAI NAGEAS NAGEA NAGEÂMES NAGEÂTES NAGÈRENT\n" +
            "Subjonctif présent : NAGE NAGES NAGIONS NAGIEZ NAGENT\n" +
            "Subjonctif imparfait : NAGEASSE NAGEASSES NAGEÂT NAGEASSIONS NAGEASSIEZ NAGEASSENT\n" +
            "Conditionnel présent : NAGERAIS NAGERAIT NAGERIONS NAGERIEZ NAGERAIENT\n" +
            "Impératif : NAGE NAGEONS NAGEZ\n" +
            "Participe présent : NAGEANT\n" +
            "Participe passé : NAGÉ NAGÉS NAGÉE NAGÉES\n";

        return BuildAllConj("nager", rawConjugation);
    }

    /// <summary>
    /// Model for piéger, shaped like céder. It has a twelve-form future with the É run before the È
    /// run, and a ten-form conditional that BuildAllConj widens to twelve by doubling the first
    /// entry of each run.
    /// </summary>
    private static VerbConjugation build18Conj()
    {
        var rawConjugation =
            "Infinitif : PIÉGER\n" +
            "Indicatif présent : PIÈGE PIÈGES PIÉGEONS PIÉGEZ PIÈGENT\n" +
            "Indicatif imparfait : PIÉGEAIS PIÉGEAIT PIÉGIONS PIÉGIEZ PIÉGEAIENT\n" +
            "Indicatif futur simple : PIÉGERAI PIÉGERAS PIÉGERA PIÉGERONS PIÉGEREZ PIÉGERONT PIÈGERAI PIÈGERAS PIÈGERA PIÈGERONS PIÈGEREZ PIÈGERONT\n" +
            "Indicatif passé simple : PIÉGEAI PIÉGEAS PIÉGEA PIÉGEÂMES PIÉGEÂTES PIÉGÈRENT\n" +
            "Subjonctif présent : PIÈGE PIÈGES PIÉGIONS PIÉGIEZ PIÈGENT\n" +
            "Subjonctif imparfait : PIÉGEASSE PIÉGEASSES PIÉGEÂT PIÉGEASSIONS PIÉGEASSIEZ PIÉGEASSENT\n" +
            "Conditionnel présent : PIÉGERAIS PIÉGERAIT PIÉGERIONS PIÉGERIEZ PIÉGERAIENT PIÈGERAIS PIÈGERAIT PIÈGERIONS PIÈGERIEZ PIÈGERAIENT\n" +
            "Impératif : PIÈGE PIÉGEONS PIÉGEZ\n" +
            "Participe présent : PIÉGEANT\n" +
            "Participe passé : PIÉGÉ PIÉGÉS PIÉGÉE PIÉGÉES\n";

        return BuildAllConj("piéger", rawConjugation);
    }

    /// <summary>
    /// Model for dépecer. Unlike céder, it lists only the È spelling in the future and conditional.
    /// Those lines have six and five forms: the future is copied straight and the conditional is
    /// widened to six.
    /// </summary>
    private static VerbConjugation build19Conj()
    {
        var rawConjugation =
            "Infinitif : DÉPECER\n" +
            "Indicatif présent : DÉPÈCE DÉPÈCES DÉPEÇONS DÉPECEZ DÉPÈCENT\n" +
            "Indicatif imparfait : DÉPEÇAIS DÉPEÇAIT DÉPECIONS DÉPECIEZ DÉPEÇAIENT\n" +
            "Indicatif futur simple : DÉPÈCERAI DÉPÈCERAS DÉPÈCERA DÉPÈCERONS DÉPÈCEREZ DÉPÈCERONT\n" +
            "Indicatif passé simple : DÉPEÇAI DÉPEÇAS DÉPEÇA DÉPEÇÂMES DÉPEÇÂTES DÉPECÈRENT\n" +
            "Subjonctif présent : DÉPÈCE DÉPÈCES DÉPECIONS DÉPECIEZ DÉPÈCENT\n" +
            "Subjonctif imparfait : DÉPEÇASSE DÉPEÇASSES DÉPEÇÂT DÉPEÇASSIONS DÉPEÇASSIEZ DÉPEÇASSENT\n" +
            "Conditionnel présent : DÉPÈCERAIS DÉPÈCERAIT DÉPÈCERIONS DÉPÈCERIEZ DÉPÈCERAIENT\n" +
            "Impératif : DÉPÈCE DÉPEÇONS DÉPECEZ\n" +
            "Participe présent : DÉPEÇANT\n" +
            "Participe passé : DÉPECÉ DÉPECÉS DÉPECÉE DÉPECÉES\n";

        return BuildAllConj("dépecer", rawConjugation);
    }

    /// <summary>
    /// Model for jeter. JETTE differs from JETER at index 3 (T against E), so the prefix is 3.
    /// After the first entry is doubled, the present endings become TE, TE, TES, ONS, EZ, TENT. The
    /// future JETTERAI keeps its doubled T inside the ending TERAI.
    /// </summary>
    private static VerbConjugation build20Conj()
    {
        var rawConjugation =
            "Infinitif : JETER\n" +
            "Indicatif présent : JETTE JETTES JETONS JETEZ JETTENT\n" +
            "Indicatif imparfait : JETAIS JETAIT JETIONS JETIEZ JETAIENT\n" +
            "Indicatif futur simple : JETTERAI JETTERAS JETTERA JETTERONS JETTEREZ JETTERONT\n" +
            "Indicatif passé simple : JETAI JETAS JETA JETÂMES JETÂTES JETÈRENT\n" +
            "Subjonctif présent : JETTE JETTES JETIONS JETIEZ JETTENT\n" +
            "Subjonctif imparfait : JETASSE JETASSES JETÂT JETASSIONS JETASSIEZ JETASSENT\n" +
            "Conditionnel présent : JETTERAIS JETTERAIT JETTERIONS JETTERIEZ JETTERAIENT\n" +
            "Impératif : JETTE JETONS JETEZ\n" +
            "Participe présent : JETANT\n" +
            "Participe passé : JETÉ JETÉS JETÉE JETÉES\n";

        return BuildAllConj("jeter", rawConjugation);
    }

    /// <summary>
    /// Model for acheter. Forms with È, such as ACHÈTE, are compared with ACHETER after
    /// TextTool.RemoveAccentuation, and the five- and six-form lines are widened or copied exactly
    /// as for aimer.
    /// </summary>
    private static VerbConjugation build21Conj()
    {
        var rawConjugation =
            "Infinitif : ACHETER\n" +
            "Indicatif présent : ACHÈTE ACHÈTES ACHETONS ACHETEZ ACHÈTENT\n" +
            "Indicatif imparfait : ACHETAIS ACHETAIT ACHETIONS ACHETIEZ ACHETAIENT\n" +
            "Indicatif futur simple : ACHÈTERAI ACHÈTERAS ACHÈTERA ACHÈTERONS ACHÈTEREZ ACHÈTERONT\n" +
            "Indicatif passé simple : ACHETAI ACHETAS ACHETA ACHETÂMES ACHETÂTES ACHETÈRENT\n" +
            "Subjonctif présent : ACHÈTE ACHÈTES ACHETIONS ACHETIEZ ACHÈTENT\n" +
            "Subjonctif imparfait : ACHETASSE ACHETASSES ACHETÂT ACHETASSIONS ACHETASSIEZ ACHETASSENT\n" +
            "Conditionnel présent : ACHÈTERAIS ACHÈTERAIT ACHÈTERIONS ACHÈTERIEZ ACHÈTERAIENT\n" +
            "Impératif : ACHÈTE ACHETONS ACHETEZ\n" +
            "Participe présent : ACHETANT\n" +
            "Participe passé : ACHETÉ ACHETÉS ACHETÉE ACHETÉES\n";

        return BuildAllConj("acheter", rawConjugation);
    }

    /// <summary>
    /// Model for appeler. APPELLE and APPELONS both differ from APPELER at index 5, so the prefix
    /// is 5 (APPEL). The endings include LE, LES and LENT for the doubled-L forms, beside ONS and
    /// EZ.
    /// </summary>
    private static VerbConjugation build22Conj()
    {
        var rawConjugation =
            "Infinitif : APPELER\n" +
            "Indicatif présent : APPELLE APPELLES APPELONS APPELEZ APPELLENT\n" +
            "Indicatif imparfait : APPELAIS APPELAIT APPELIONS APPELIEZ APPELAIENT\n" +
            "Indicatif futur simple : APPELLERAI APPELLERAS APPELLERA APPELLERONS APPELLEREZ APPELLERONT\n" +
            "Indicatif passé simple : APPELAI APPELAS APPELA APPELÂMES APPELÂTES APPELÈRENT\n" +
            "Subjonctif présent : APPELLE APPELLES APPELIONS APPELIEZ APPELLENT\n" +
            "Subjonctif imparfait : APPELASSE APPELASSES APPELÂT APPELASSIONS APPELASSIEZ APPELASSENT\n" +
            "Conditionnel présent : APPELLERAIS APPELLERAIT APPELLERIONS APPELLERIEZ APPELLERAIENT\n" +
            "Impératif : APPELLE APPELONS APPELEZ\n" +
            "Participe présent : APPELANT\n" +
            "Participe passé : APPELÉ APPELÉS APPELÉE APPELÉES\n";

        return BuildAllConj("appeler", rawConjugation);
    }

    /// <summary>
    /// Model for peler, the single-L counterpart of appeler. Its forms change the stem vowel to È
    /// instead of doubling the L, and its lines keep the standard five-or-six shape.
    /// </summary>
    private static VerbConjugation build23Conj()
    {
        var rawConjugation =
            "Infinitif : PELER\n" +
            "Indicatif présent : PÈLE PÈLES PELONS PELEZ PÈLENT\n" +
            "Indicatif imparfait : PELAIS PELAIT PELIONS PELIEZ PELAIENT\n" +
            "Indicatif futur simple : PÈLERAI PÈLERAS PÈLERA PÈLERONS PÈLEREZ PÈLERONT\n" +
            "Indicatif passé simple : PELAI PELAS PELA PELÂMES PELÂTES PELÈRENT\n" +
            "Subjonctif présent : PÈLE PÈLES PELIONS PELIEZ PÈLENT\n" +
            "Subjonctif imparfait : PELASSE PELASSES PELÂT PELASSIONS PELASSIEZ PELASSENT\n" +
            "Conditionnel présent : PÈLERAIS PÈLERAIT PÈLERIONS PÈLERIEZ PÈLERAIENT\n" +
            "Impératif : PÈLE PELONS PELEZ\n" +
            "Participe présent : PELANT\n" +
            "Participe passé : PELÉ PELÉS PELÉE PELÉES\n";

        return BuildAllConj("peler", rawConjugation);
    }

    private static VerbConjugation build24Conj()
    {
        var rawConjugation =
            "Infinitif : RESSAYER\n" +
            "Indicatif présent : RESSAYE RESSAYES RESSAYONS RESSAYEZ RESSAYENT RESSAIE RESSAIES RESSAIENT\n" +
            "Indicatif imparfait : RESSAYAIS RESSAYAIT RESSAYIONS RESSAYIEZ RESSAYAIENT\n" +
            "Indicatif futur simple : RESSAYERAI RESSAYERAS RESSAYERA RESSAYERONS RESSAYEREZ RESSAYERONT RESSAIERAI RESSAIERAS RESSAIERA RESSAIERONS RESSAIEREZ RESSAIERONT\n" +
            "Indicatif passé simple : RESSAYAI RESSAYAS RESSAYA RESSAYÂMES RESSAYÂTES RESSAYÈRENT\n" +
            "Subjonctif présent : RESSAYE RESSAYES RESSAYIONS RESSAYIEZ RESSAYENT RESSAIE RESSAIES RESSAIENT\n" +
            "Subjonctif imparfait : RESSAYASSE RESSAYASSES RESSAYÂT RESSAYASSIONS RESSAYASSIEZ RESSAYASSENT\n" +
            "Conditionnel présent : RESSAYERAIS RESSAYERAIT RESSAYERIONS RESSAYERIEZ RESSAYERAIENT RESSAIERAIS RESSAIERAIT RESSAIERIONS RESSAIERIEZ RESSAIERAIENT\n" +
            "Impératif : RESSAIE RESSAYE RESSAYONS RESSAYEZ\n" +
            "Participe présent : RESSAYANT\n" +
            "Participe passé : RESSAYÉ RESSAYÉS RESSAYÉE RESSAYÉES\n";

        return BuildAllConj("ressayer", rawConjugation);
    }

    /// <summary>
    /// Model for langueyer, which keeps the Y throughout, so every line uses the plain five-or-six
    /// shape with no second spelling run.
    /// </summary>
    private static VerbConjugation build25Conj()
    {
        var rawConjugation =
            "Infinitif : LANGUEYER\n" +
            "Indicatif présent : LANGUEYE LANGUEYES LANGUEYONS LANGUEYEZ LANGUEYENT\n" +
            "Indicatif imparfait : LANGUEYAIS LANGUEYAIT LANGUEYIONS LANGUEYIEZ LANGUEYAIENT\n" +
            "Indicatif futur simple : LANGUEYERAI LANGUEYERAS LANGUEYERA LANGUEYERONS LANGUEYEREZ LANGUEYERONT\n" +
            "Indicatif passé simple : LANGUEYAI LANGUEYAS LANGUEYA LANGUEYÂMES LANGUEYÂTES LANGUEYÈRENT\n" +
            "Subjonctif présent : LANGUEYE LANGUEYES LANGUEYIONS LANGUEYIEZ LANGUEYENT\n" +
            "Subjonctif imparfait : LANGUEYASSE LANGUEYASSES LANGUEYÂT LANGUEYASSIONS LANGUEYASSIEZ LANGUEYASSENT\n" +
            "Conditionnel présent : LANGUEYERAIS LANGUEYERAIT LANGUEYERIONS LANGUEYERIEZ LANGUEYERAIENT\n" +
            "Impératif : LANGUEYE LANGUEYONS LANGUEYEZ\n" +
            "Participe présent : LANGUEYANT\n" +
            "Participe passé : LANGUEYÉ LANGUEYÉS LANGUEYÉE LANGUEYÉES\n";

        return BuildAllConj("langueyer", rawConjugation);
    }

    private static VerbConjugation build27Conj()
    {
        var rawConjugation =
            "Infinitif : NETTOYER\n" +
            "Indicatif présent : NETTOIE NETTOIES NETTOYONS NETTOYEZ NETTOIENT\n" +
            "Indicatif imparfait : NETTOYAIS NETTOYAIT NETTOYIONS NETTOYIEZ NETTOYAIENT\n" +
            "Indicatif futur simple : NETTOIERAI NETTOIERAS NETTOIERA NETTOIERONS NETTOIEREZ NETTOIERONT\n" +
            "Indicatif passé simple : NETTOYAI NETTOYAS NETTOYA NETTOYÂMES NETTOYÂTES NETTOYÈRENT\n" +
            "Subjonctif présent : NETTOIE NETTOIES NETTOYIONS NETTOYIEZ NETTOIENT\n" +
            "Subjonctif imparfait : NETTOYASSE NETTOYASSES NETTOYÂT NETTOYASSIONS NETTOYASSIEZ NETTOYASSENT\n" +
            "Conditionnel présent : NETTOIERAIS NETTOIERAIT NETTOIERIONS NETTOIERIEZ NETTOIERAIENT\n" +
            "Impératif : NETTOIE NETTOYONS NETTOYEZ\n" +
            "Participe présent : NETTOYANT\n" +
            "Participe passé : NETTOYÉ NETTOYÉS NETTOYÉE NETTOYÉES\n";

        return BuildAllConj("nettoyer", rawConjugation);
    }

    private static VerbConjugation build28Conj()
    {
        var rawConjugation =
            "Infinitif : ESSUYER\n" +
            "Indicatif présent : ESSUIE ESSUIES ESSUYONS ESSUYEZ ESSUIENT\n" +
            "Indicatif imparfait : ESSUYAIS ESSUYAIT ESSUYIONS ESSUYIEZ ESSUYAIENT\n" +
            "Indicatif futur simple : ESSUIERAI ESSUIERAS ESSUIERA ESSUIERONS ESSUIEREZ ESSUIERONT\n" +
            "Indicatif passé simple : ESSUYAI ESSUYAS ESSUYA ESSUYÂMES ESSUYÂTES ESSUYÈRENT\n" +
            "Subjonctif présent : ESSUIE ESSUIES ESSUYIONS ESSUYIEZ ESSUIENT\n" +
            "Subjonctif imparfait : ESSUYASSE ESSUYASSES ESSUYÂT ESSUYASSIONS ESSUYASSIEZ ESSUYASSENT\n" +
            "Conditionnel présent : ESSUIERAIS ESSUIERAIT ESSUIERIONS ESSUIERIEZ ESSUIERAIENT\n" +
            "Impératif : ESSUIE ESSUYONS ESSUYEZ\n" +
            "Participe présent : ESSUYANT\n" +
            "Participe passé : ESSUYÉ ESSUYÉS ESSUYÉE ESSUYÉES\n";

        return BuildAllConj("essuyer", rawConjugation);
    }

    /// <summary>
    /// Model for entraccuser, whose lines list four forms. BuildAllConj copies four-form present,
    /// imperfect, future, passé simple, present subjunctive, imperfect subjunctive and conditional
    /// lines without doubling, and keeps the two-form imperative as is. ENTRACCUSE keeps the prefix
    /// at 10 and ENTRACCUSONS cuts it to 9, so ENTRACCUS is stripped.
    /// </summary>
    private static VerbConjugation build29Conj()
    {
        var rawConjugation =
            "Infinitif : ENTRACCUSER\n" +
            "Indicatif présent : ENTRACCUSE ENTRACCUSONS ENTRACCUSEZ ENTRACCUSENT\n" +
            "Indicatif imparfait : ENTRACCUSAIT ENTRACCUSIONS ENTRACCUSIEZ ENTRACCUSAIENT\n" +
            "Indicatif futur simple : ENTRACCUSERA ENTRACCUSERONS ENTRACCUSEREZ ENTRACCUSERONT\n" +
            "Indicatif passé simple : ENTRACCUSA ENTRACCUSÂMES ENTRACCUSÂTES ENTRACCUSÈRENT\n" +
            "Subjonctif présent : ENTRACCUSE ENTRACCUSIONS ENTRACCUSIEZ ENTRACCUSENT\n" +
            "Subjonctif imparfait : ENTRACCUSÂT ENTRACCUSASSIONS ENTRACCUSASSIEZ ENTRACCUSASSENT\n" +
            "Conditionnel présent : ENTRACCUSERAIT ENTRACCUSERIONS ENTRACCUSERIEZ ENTRACCUSERAIENT\n" +
            "Impératif : ENTRACCUSONS ENTRACCUSEZ\n" +
            "Participe présent : ENTRACCUSANT\n" +
            "Participe passé : ENTRACCUSÉ ENTRACCUSÉS ENTRACCUSÉE ENTRACCUSÉES\n";

        return BuildAllConj("entraccuser", rawConjugation);
    }

    /// <summary>
    /// Model for entrégorger, with the same four-form line shape as entraccuser. The É in the stem
    /// lies inside the compared prefix, so it is matched only after TextTool.RemoveAccentuation.
    /// </summary>
    private static VerbConjugation build30Conj()
    {
        var rawConjugation =
            "Infinitif : ENTRÉGORGER\n" +
            "Indicatif présent : ENTRÉGORGE ENTRÉGORGEONS ENTRÉGORGEZ ENTRÉGORGENT\n" +
            "Indicatif imparfait : ENTRÉGORGEAIT ENTRÉGORGIONS ENTRÉGORGIEZ ENTRÉGORGEAIENT\n" +
            "Indicatif futur simple : ENTRÉGORGERA ENTRÉGORGERONS ENTRÉGORGEREZ ENTRÉGORGERONT\n" +
            "Indicatif passé simple : ENTRÉGORGEA ENTRÉGORGEÂMES ENTRÉGORGEÂTES ENTRÉGORGÈRENT\n" +
            "Subjonctif présent : ENTRÉGORGE ENTRÉGORGIONS ENTRÉGORGIEZ ENTRÉGORGENT\n" +
            "Subjonctif imparfait : ENTRÉGORGEÂT ENTRÉGORGEASSIONS ENTRÉGORGEASSIEZ ENTRÉGORGEASSENT\n" +
            "Conditionnel présent : ENTRÉGORGERAIT ENTRÉGORGERIONS ENTRÉGORGERIEZ ENTRÉGORGERAIENT\n" +
            "Impératif : ENTRÉGORGEONS ENTRÉGORGEZ\n" +
            "Participe présent : ENTRÉGORGEANT\n" +
            "Participe passé : ENTRÉGORGÉ ENTRÉGORGÉS ENTRÉGORGÉE ENTRÉGORGÉES\n";

        return BuildAllConj("entrégorger", rawConjugation);
    }

    /// <summary>
    /// Model for compénétrer: four-form lines plus two spelling runs. The eight-form future is
    /// copied in order. The eight-form conditional is also copied without doubling, because
    /// BuildAllConj repeats entries in that tense only for five-form runs.
    /// </summary>
    private static VerbConjugation build31Conj()
    {
        var rawConjugation =
            "Infinitif : COMPÉNÉTRER\n" +
            "Indicatif présent : COMPÉNÈTRE COMPÉNÉTRONS COMPÉNÉTREZ COMPÉNÈTRENT\n" +
            "Indicatif imparfait : COMPÉNÉTRAIT COMPÉNÉTRIONS COMPÉNÉTRIEZ COMPÉNÉTRAIENT\n" +
            "Indicatif futur simple : COMPÉNÉTRERA COMPÉNÉTRERONS COMPÉNÉTREREZ COMPÉNÉTRERONT COMPÉNÈTRERA COMPÉNÈTRERONS COMPÉNÈTREREZ COMPÉNÈTRERONT\n" +
            "Indicatif passé simple : COMPÉNÉTRA COMPÉNÉTRÂMES COMPÉNÉTRÂTES COMPÉNÉTRÈRENT\n" +
            "Subjonctif présent : COMPÉNÈTRE COMPÉNÉTRIONS COMPÉNÉTRIEZ COMPÉNÈTRENT\n" +
            "Subjonctif imparfait : COMPÉNÉTRÂT COMPÉNÉTRASSIONS COMPÉNÉTRASSIEZ COMPÉNÉTRASSENT\n" +
            "Conditionnel présent : COMPÉNÉTRERAIT COMPÉNÉTRERIONS COMPÉNÉTRERIEZ COMPÉNÉTRERAIENT COMPÉNÈTRERAIT COMPÉNÈTRERIONS COMPÉNÈTRERIEZ COMPÉNÈTRERAIENT\n" +
            "Impératif : COMPÉNÉTRONS COMPÉNÉTREZ\n" +
            "Participe présent : COMPÉNÉTRANT\n" +
            "Participe passé : COMPÉNÉTRÉ COMPÉNÉTRÉS COMPÉNÉTRÉE COMPÉNÉTRÉES\n";

        return BuildAllConj("compénétrer", rawConjugation);
    }

    /// <summary>
    /// Model for aller. VAIS differs from ALLER at the first letter, so nothing is stripped. The
    /// six-form present is copied as is, and the IRAI future forms are stored whole.
    /// </summary>
    private static VerbConjugation build35Conj()
    {
        var rawConjugation =
            "Infinitif : ALLER\n" +
            "Indicatif présent : VAIS VAS VA ALLONS ALLEZ VONT\n" +
            "Indicatif imparfait : ALLAIS ALLAIT ALLIONS ALLIEZ ALLAIENT\n" +
            "Indicatif futur simple : IRAI IRAS IRA IRONS IREZ IRONT\n" +
            "Indicatif passé simple : ALLAI ALLAS ALLA ALLÂMES ALLÂTES ALLÈRENT\n" +
            "Subjonctif présent : AILLE AILLES ALLIONS ALLIEZ AILLENT\n" +
            "Subjonctif imparfait : ALLASSE ALLASSES ALLÂT ALLASSIONS ALLASSIEZ ALLASSENT\n" +
            "Conditionnel présent : IRAIS IRAIT IRIONS IRIEZ IRAIENT\n" +
            "Impératif : VA ALLONS ALLEZ\n" +
            "Participe présent : ALLANT\n" +
            "Participe passé : ALLÉ ALLÉS ALLÉE ALLÉES\n";

        return BuildAllConj("aller", rawConjugation);
    }

    private static VerbConjugation build36Conj()
    {
        var rawConjugation =
            "Infinitif : ENVOYER\n" +
            "Indicatif présent : ENVOIE ENVOIES ENVOYONS ENVOYEZ ENVOIENT\n" +
            "Indicatif imparfait : ENVOYAIS ENVOYAIT ENVOYIONS ENVOYIEZ ENVOYAIENT\n" +
            "Indicatif futur simple : ENVERRAI ENVERRAS ENVERRA ENVERRONS ENVERREZ ENVERRONT\n" +
            "Indicatif passé simple : ENVOYAI ENVOYAS ENVOYA ENVOYÂMES ENVOYÂTES ENVOYÈRENT\n" +
            "Subjonctif présent : ENVOIE ENVOIES ENVOYIONS ENVOYIEZ ENVOIENT\n" +
            "Subjonctif imparfait : ENVOYASSE ENVOYASSES ENVOYÂT ENVOYASSIONS ENVOYASSIEZ ENVOYASSENT\n" +
            "Conditionnel présent : ENVERRAIS ENVERRAIT ENVERRIONS ENVERRIEZ ENVERRAIENT\n" +
            "Impératif : ENVOIE ENVOYONS ENVOYEZ\n" +
            "Participe présent : ENVOYANT\n" +
            "Participe passé : ENVOYÉ ENVOYÉS ENVOYÉE ENVOYÉES\n";

        return BuildAllConj("envoyer", rawConjugation);
    }

    /// <summary>
    /// Model for ficher, whose infinitive line holds two words; BuildAllConj accepts one or two
    /// infinitives and stores both. FICHONS differs at index 4, so the prefix is FICH and the
    /// infinitive endings are E and ER. The eight-form past participle is copied in order.
    /// </summary>
    private static VerbConjugation build37Conj()
    {
        var rawConjugation =
            "Infinitif : FICHE FICHER\n" +
            "Indicatif présent : FICHE FICHES FICHONS FICHEZ FICHENT\n" +
            "Indicatif imparfait : FICHAIS FICHAIT FICHIONS FICHIEZ FICHAIENT\n" +
            "Indicatif futur simple : FICHERAI FICHERAS FICHERA FICHERONS FICHEREZ FICHERONT\n" +
            "Indicatif passé simple : FICHAI FICHAS FICHA FICHÂMES FICHÂTES FICHÈRENT\n" +
            "Subjonctif présent : FICHE FICHES FICHIONS FICHIEZ FICHENT\n" +
            "Subjonctif imparfait : FICHASSE FICHASSES FICHÂT FICHASSIONS FICHASSIEZ FICHASSENT\n" +
            "Conditionnel présent : FICHERAIS FICHERAIT FICHERIONS FICHERIEZ FICHERAIENT\n" +
            "Impératif : FICHE FICHONS FICHEZ\n" +
            "Participe présent : FICHANT\n" +
            "Participe passé : FICHÉ FICHU FICHÉS FICHÉE FICHÉES FICHUS FICHUE FICHUES\n";

        return BuildAllConj("ficher", rawConjugation);
    }

    /// <summary>
    /// Model for finir, which shows where BuildAllConj puts a repeated entry. The five-form present
    /// indicative and passé simple double their first entry at the front (FINIS, FINIS, FINIT,
    /// ...). The five-form present subjunctive repeats it in third place (FINISSE, FINISSES,
    /// FINISSE, ...).
    /// </summary>
    private static VerbConjugation build40Conj()
    {
        var rawConjugation =
            "Infinitif : FINIR\n" +
            "Indicatif présent : FINIS FINIT FINISSONS FINISSEZ FINISSENT\n" +
            "Indicatif imparfait : FINISSAIS FINISSAIT FINISSIONS FINISSIEZ FINISSAIENT\n" +
            "Indicatif futur simple : FINIRAI FINIRAS FINIRA FINIRONS FINIREZ FINIRONT\n" +
            "Indicatif passé simple : FINIS FINIT FINÎMES FINÎTES FINIRENT\n" +
            "Subjonctif présent : FINISSE FINISSES FINISSIONS FINISSIEZ FINISSENT\n" +
            "Subjonctif imparfait : FINISSE FINISSES FINÎT FINISSIONS FINISSIEZ FINISSENT\n" +
            "Conditionnel présent : FINIRAIS FINIRAIT FINIRIONS FINIRIEZ FINIRAIENT\n" +
            "Impératif : FINIS FINISSONS FINISSEZ\n" +
            "Participe présent : FINISSANT\n" +
            "Participe passé : FINI FINIS FINIE FINIES\n";

        return BuildAllConj("finir", rawConjugation);
    }

    /// <summary>
    /// Model for haïr. HAIS and HAIT are written without the diaeresis while HAÏSSONS has it, so
    /// the length of the surviving prefix depends on what TextTool.RemoveAccentuation does with Ï.
    /// </summary>
    private static VerbConjugation build41Conj()
    {
        var rawConjugation =
            "Infinitif : HAÏR\n" +
            "Indicatif présent : HAIS HAIT HAÏSSONS HAÏSSEZ HAÏSSENT\n" +
            "Indicatif imparfait : HAÏSSAIS HAÏSSAIT HAÏSSIONS HAÏSSIEZ HAÏSSAIENT\n" +
            "Indicatif futur simple : HAÏRAI HAÏRAS HAÏRA HAÏRONS HAÏREZ HAÏRONT\n" +
            "Indicatif passé simple : HAÏS HAÏT HAÏMES HAÏTES HAÏRENT\n" +
            "Subjonctif présent : HAÏSSE HAÏSSES HAÏSSIONS HAÏSSIEZ HAÏSSENT\n" +
            "Subjonctif imparfait : HAÏSSE HAÏSSES HAÏT HAÏSSIONS HAÏSSIEZ HAÏSSENT\n" +
            "Conditionnel présent : HAÏRAIS HAÏRAIT HAÏRIONS HAÏRIEZ HAÏRAIENT\n" +
            "Impératif : HAIS HAÏSSONS HAÏSSEZ\n" +
            "Participe présent : HAÏSSANT\n" +
            "Participe passé : HAÏ HAÏS HAÏE HAÏES\n";

        return BuildAllConj("haïr", rawConjugation);
    }

    /// <summary>
    /// Model for venir. VIENS differs from VENIR at index 1, so only V is stripped, and forms like
    /// VINS, VÎNMES and VIENDRAI are stored as long endings.
    /// </summary>
    private static VerbConjugation build42Conj()
    {
        var rawConjugation =
            "Infinitif : VENIR\n" +
            "Indicatif présent : VIENS VIENT VENONS VENEZ VIENNENT\n" +
            "Indicatif imparfait : VENAIS VENAIT VENIONS VENIEZ VENAIENT\n" +
            "Indicatif futur simple : VIENDRAI VIENDRAS VIENDRA VIENDRONS VIENDREZ VIENDRONT\n" +
            "Indicatif passé simple : VINS VINT VÎNMES VÎNTES VINRENT\n" +
            "Subjonctif présent : VIENNE VIENNES VENIONS VENIEZ VIENNENT\n" +
            "Subjonctif imparfait : VINSSE VINSSES VÎNT VINSSIONS VINSSIEZ VINSSENT\n" +
            "Conditionnel présent : VIENDRAIS VIENDRAIT VIENDRIONS VIENDRIEZ VIENDRAIENT\n" +
            "Impératif : VIENS VENONS VENEZ\n" +
            "Participe présent : VENANT\n" +
            "Participe passé : VENU VENUS VENUE VENUES\n";

        return BuildAllConj("venir", rawConjugation);
    }

    /// <summary>
    /// Model for acquérir. Its past participle lists three forms, one of the counts BuildAllConj
    /// accepts there; the other lines have five or six forms.
    /// </summary>
    private static VerbConjugation build43Conj()
    {
        var rawConjugation =
            "Infinitif : ACQUÉRIR\n" +
            "Indicatif présent : ACQUIERS ACQUIERT ACQUÉRONS ACQUÉREZ ACQUIÈRENT\n" +
            "Indicatif imparfait : ACQUÉRAIS ACQUÉRAIT ACQUÉRIONS ACQUÉRIEZ ACQUÉRAIENT\n" +
            "Indicatif futur simple : ACQUERRAI ACQUERRAS ACQUERRA ACQUERRONS ACQUERREZ ACQUERRONT\n" +
            "Indicatif passé simple : ACQUIS ACQUIT ACQUÎMES ACQUÎTES ACQUIRENT\n" +
            "Subjonctif présent : ACQUIÈRE ACQUIÈRES ACQUÉRIONS ACQUÉRIEZ ACQUIÈRENT\n" +
            "Subjonctif imparfait : ACQUISSE ACQUISSES ACQUÎT ACQUISSIONS ACQUISSIEZ ACQUISSENT\n" +
            "Conditionnel présent : ACQUERRAIS ACQUERRAIT ACQUERRIONS ACQUERRIEZ ACQUERRAIENT\n" +
            "Impératif : ACQUIERS ACQUÉRONS ACQUÉREZ\n" +
            "Participe présent : ACQUÉRANT\n" +
            "Participe passé : ACQUIS ACQUISE ACQUISES\n";

        return BuildAllConj("acquérir", rawConjugation);
    }

    /// <summary>
    /// Model for sentir. SENS differs at index 3 (S against T), so the prefix is SEN and the
    /// present endings become S, S, T, TONS, TEZ, TENT.
    /// </summary>
    private static VerbConjugation build44Conj()
    {
        var rawConjugation =
            "Infinitif : SENTIR\n" +
            "Indicatif présent : SENS SENT SENTONS SENTEZ SENTENT\n" +
            "Indicatif imparfait : SENTAIS SENTAIT SENTIONS SENTIEZ SENTAIENT\n" +
            "Indicatif futur simple : SENTIRAI SENTIRAS SENTIRA SENTIRONS SENTIREZ SENTIRONT\n" +
            "Indicatif passé simple : SENTIS SENTIT SENTÎMES SENTÎTES SENTIRENT\n" +
            "Subjonctif présent : SENTE SENTES SENTIONS SENTIEZ SENTENT\n" +
            "Subjonctif imparfait : SENTISSE SENTISSES SENTÎT SENTISSIONS SENTISSIEZ SENTISSENT\n" +
            "Conditionnel présent : SENTIRAIS SENTIRAIT SENTIRIONS SENTIRIEZ SENTIRAIENT\n" +
            "Impératif : SENS SENTONS SENTEZ\n" +
            "Participe présent : SENTANT\n" +
            "Participe passé : SENTI SENTIS SENTIE SENTIES\n";

        return BuildAllConj("sentir", rawConjugation);
    }

    /// <summary>
    /// Model for vêtir. Every form keeps the Ê of the stem, so the prefix comparison relies on
    /// TextTool.RemoveAccentuation being applied alike to the base word and to each form.
    /// </summary>
    private static VerbConjugation build45Conj()
    {
        var rawConjugation =
            "Infinitif : VÊTIR\n" +
            "Indicatif présent : VÊTS VÊT VÊTONS VÊTEZ VÊTENT\n" +
            "Indicatif imparfait : VÊTAIS VÊTAIT VÊTIONS VÊTIEZ VÊTAIENT\n" +
            "Indicatif futur simple : VÊTIRAI VÊTIRAS VÊTIRA VÊTIRONS VÊTIREZ VÊTIRONT\n" +
            "Indicatif passé simple : VÊTIS VÊTIT VÊTÎMES VÊTÎTES VÊTIRENT\n" +
            "Subjonctif présent : VÊTE VÊTES VÊTIONS VÊTIEZ VÊTENT\n" +
            "Subjonctif imparfait : VÊTISSE VÊTISSES VÊTÎT VÊTISSIONS VÊTISSIEZ VÊTISSENT\n" +
            "Conditionnel présent : VÊTIRAIS VÊTIRAIT VÊTIRIONS VÊTIRIEZ VÊTIRAIENT\n" +
            "Impératif : VÊTS VÊTONS VÊTEZ\n" +
            "Participe présent : VÊTANT\n" +
            "Participe passé : VÊTU VÊTUS VÊTUE VÊTUES\n";

        return BuildAllConj("vêtir", rawConjugation);
    }

    /// <summary>
    /// Model for couvrir. COUVRE cuts the prefix to 5, and the participle COUVERT cuts it to 4 (E
    /// against R), so the stripped stem is COUV.
    /// </summary>
    private static VerbConjugation build46Conj()
    {
        var rawConjugation =
            "Infinitif : COUVRIR\n" +
            "Indicatif présent : COUVRE COUVRES COUVRONS COUVREZ COUVRENT\n" +
            "Indicatif imparfait : COUVRAIS COUVRAIT COUVRIONS COUVRIEZ COUVRAIENT\n" +
            "Indicatif futur simple : COUVRIRAI COUVRIRAS COUVRIRA COUVRIRONS COUVRIREZ COUVRIRONT\n" +
            "Indicatif passé simple : COUVRIS COUVRIT COUVRÎMES COUVRÎTES COUVRIRENT\n" +
            "Subjonctif présent : COUVRE COUVRES COUVRIONS COUVRIEZ COUVRENT\n" +
            "Subjonctif imparfait : COUVRISSE COUVRISSES COUVRÎT COUVRISSIONS COUVRISSIEZ COUVRISSENT\n" +
            "Conditionnel présent : COUVRIRAIS COUVRIRAIT COUVRIRIONS COUVRIRIEZ COUVRIRAIENT\n" +
            "Impératif : COUVRE COUVRONS COUVREZ\n" +
            "Participe présent : COUVRANT\n" +
            "Participe passé : COUVERT COUVERTS COUVERTE COUVERTES\n";

        return BuildAllConj("couvrir", rawConjugation);
    }

    /// <summary>
    /// Model for cueillir. CUEILLE differs from CUEILLIR at index 6 (E against I), and the future
    /// CUEILLERAI differs at the same place, so six letters are stripped.
    /// </summary>
    private static VerbConjugation build47Conj()
    {
        var rawConjugation =
            "Infinitif : CUEILLIR\n" +
            "Indicatif présent : CUEILLE CUEILLES CUEILLONS CUEILLEZ CUEILLENT\n" +
            "Indicatif imparfait : CUEILLAIS CUEILLAIT CUEILLIONS CUEILLIEZ CUEILLAIENT\n" +
            "Indicatif futur simple : CUEILLERAI CUEILLERAS CUEILLERA CUEILLERONS CUEILLEREZ CUEILLERONT\n" +
            "Indicatif passé simple : CUEILLIS CUEILLIT CUEILLÎMES CUEILLÎTES CUEILLIRENT\n" +
            "Subjonctif présent : CUEILLE CUEILLES CUEILLIONS CUEILLIEZ CUEILLENT\n" +
            "Subjonctif imparfait : CUEILLISSE CUEILLISSES CUEILLÎT CUEILLISSIONS CUEILLISSIEZ CUEILLISSENT\n" +
            "Conditionnel présent : CUEILLERAIS CUEILLERAIT CUEILLERIONS CUEILLERIEZ CUEILLERAIENT\n" +
            "Impératif : CUEILLE CUEILLONS CUEILLEZ\n" +
            "Participe présent : CUEILLANT\n" +
            "Participe passé : CUEILLI CUEILLIS CUEILLIE CUEILLIES\n";

        return BuildAllConj("cueillir", rawConjugation);
    }

    /// <summary>
    /// Model for assaillir, with two future and conditional spellings. The twelve-form future is
    /// copied, and the ten-form conditional is widened to twelve by doubling ASSAILLIRAIS and
    /// ASSAILLERAIS.
    /// </summary>
    private static VerbConjugation build48Conj()
    {
        var rawConjugation =
            "Infinitif : ASSAILLIR\n" +
            "Indicatif présent : ASSAILLE ASSAILLES ASSAILLONS ASSAILLEZ ASSAILLENT\n" +
            "Indicatif imparfait : ASSAILLAIS ASSAILLAIT ASSAILLIONS ASSAILLIEZ ASSAILLAIENT\n" +
            "Indicatif futur simple : ASSAILLIRAI ASSAILLIRAS ASSAILLIRA ASSAILLIRONS ASSAILLIREZ ASSAILLIRONT ASSAILLERAI ASSAILLERAS ASSAILLERA ASSAILLERONS ASSAILLEREZ ASSAILLERONT\n" +
            "Indicatif passé simple : ASSAILLIS ASSAILLIT ASSAILLÎMES ASSAILLÎTES ASSAILLIRENT\n" +
            "Subjonctif présent : ASSAILLE ASSAILLES ASSAILLIONS ASSAILLIEZ ASSAILLENT\n" +
            "Subjonctif imparfait : ASSAILLISSE ASSAILLISSES ASSAILLÎT ASSAILLISSIONS ASSAILLISSIEZ ASSAILLISSENT\n" +
            "Conditionnel présent : ASSAILLIRAIS ASSAILLIRAIT ASSAILLIRIONS ASSAILLIRIEZ ASSAILLIRAIENT ASSAILLERAIS ASSAILLERAIT ASSAILLERIONS ASSAILLERIEZ ASSAILLERAIENT\n" +
            "Impératif : ASSAILLE ASSAILLONS ASSAILLEZ\n" +
            "Participe présent : ASSAILLANT\n" +
            "Participe passé : ASSAILLI ASSAILLIS ASSAILLIE ASSAILLIES\n";

        return BuildAllConj("assaillir", rawConjugation);
    }

    /// <summary>
    /// Model for bouillir. BOUS differs at index 3 (S against I), so only BOU is stripped and the
    /// present endings are S, S, T, ILLONS, ILLEZ, ILLENT.
    /// </summary>
    private static VerbConjugation build49Conj()
    {
        var rawConjugation =
            "Infinitif : BOUILLIR\n" +
            "Indicatif présent : BOUS BOUT BOUILLONS BOUILLEZ BOUILLENT\n" +
            "Indicatif imparfait : BOUILLAIS BOUILLAIT BOUILLIONS BOUILLIEZ BOUILLAIENT\n" +
            "Indicatif futur simple : BOUILLIRAI BOUILLIRAS BOUILLIRA BOUILLIRONS BOUILLIREZ BOUILLIRONT\n" +
            "Indicatif passé simple : BOUILLIS BOUILLIT BOUILLÎMES BOUILLÎTES BOUILLIRENT\n" +
            "Subjonctif présent : BOUILLE BOUILLES BOUILLIONS BOUILLIEZ BOUILLENT\n" +
            "Subjonctif imparfait : BOUILLISSE BOUILLISSES BOUILLÎT BOUILLISSIONS BOUILLISSIEZ BOUILLISSENT\n" +
            "Conditionnel présent : BOUILLIRAIS BOUILLIRAIT BOUILLIRIONS BOUILLIRIEZ BOUILLIRAIENT\n" +
            "Impératif : BOUS BOUILLONS BOUILLEZ\n" +
            "Participe présent : BOUILLANT\n" +
            "Participe passé : BOUILLI BOUILLIS BOUILLIE BOUILLIES\n";

        return BuildAllConj("bouillir", rawConjugation);
    }

    /// <summary>
    /// Model for dormir. DORS differs at index 3, so the prefix is DOR and the present endings
    /// become S, S, T, MONS, MEZ, MENT.
    /// </summary>
    private static VerbConjugation build50Conj()
    {
        var rawConjugation =
            "Infinitif : DORMIR\n" +
            "Indicatif présent : DORS DORT DORMONS DORMEZ DORMENT\n" +
            "Indicatif imparfait : DORMAIS DORMAIT DORMIONS DORMIEZ DORMAIENT\n" +
            "Indicatif futur simple : DORMIRAI DORMIRAS DORMIRA DORMIRONS DORMIREZ DORMIRONT\n" +
            "Indicatif passé simple : DORMIS DORMIT DORMÎMES DORMÎTES DORMIRENT\n" +
            "Subjonctif présent : DORME DORMES DORMIONS DORMIEZ DORMENT\n" +
            "Subjonctif imparfait : DORMISSE DORMISSES DORMÎT DORMISSIONS DORMISSIEZ DORMISSENT\n" +
            "Conditionnel présent : DORMIRAIS DORMIRAIT DORMIRIONS DORMIRIEZ DORMIRAIENT\n" +
            "Impératif : DORS DORMONS DORMEZ\n" +
            "Participe présent : DORMANT\n" +
            "Participe passé : DORMI DORMIS DORMIE DORMIES\n";

        return BuildAllConj("dormir", rawConjugation);
    }

    /// <summary>
    /// Model for courir. COURS and the future COURRAI both differ from COURIR at index 4, so COUR
    /// is stripped and the future endings are RAI, RAS and so on.
    /// </summary>
    private static VerbConjugation build51Conj()
    {
        var rawConjugation =
            "Infinitif : COURIR\n" +
            "Indicatif présent : COURS COURT COURONS COUREZ COURENT\n" +
            "Indicatif imparfait : COURAIS COURAIT COURIONS COURIEZ COURAIENT\n" +
            "Indicatif futur simple : COURRAI COURRAS COURRA COURRONS COURREZ COURRONT\n" +
            "Indicatif passé simple : COURUS COURUT COURÛMES COURÛTES COURURENT\n" +
            "Subjonctif présent : COURE COURES COURIONS COURIEZ COURENT\n" +
            "Subjonctif imparfait : COURUSSE COURUSSES COURÛT COURUSSIONS COURUSSIEZ COURUSSENT\n" +
            "Conditionnel présent : COURRAIS COURRAIT COURRIONS COURRIEZ COURRAIENT\n" +
            "Impératif : COURS COURONS COUREZ\n" +
            "Participe présent : COURANT\n" +
            "Participe passé : COURU COURUS COURUE COURUES\n";

        return BuildAllConj("courir", rawConjugation);
    }

    /// <summary>
    /// Model for servir, built like dormir: SERS differs at index 3, so SER is stripped.
    /// </summary>
    private static VerbConjugation build52Conj()
    {
        var rawConjugation =
            "Infinitif : SERVIR\n" +
            "Indicatif présent : SERS SERT SERVONS SERVEZ SERVENT\n" +
            "Indicatif imparfait : SERVAIS SERVAIT SERVIONS SERVIEZ SERVAIENT\n" +
            "Indicatif futur simple : SERVIRAI SERVIRAS SERVIRA SERVIRONS SERVIREZ SERVIRONT\n" +
            "Indicatif passé simple : SERVIS SERVIT SERVÎMES SERVÎTES SERVIRENT\n" +
            "Subjonctif présent : SERVE SERVES SERVIONS SERVIEZ SERVENT\n" +
            "Subjonctif imparfait : SERVISSE SERVISSES SERVÎT SERVISSIONS SERVISSIEZ SERVISSENT\n" +
            "Conditionnel présent : SERVIRAIS SERVIRAIT SERVIRIONS SERVIRIEZ SERVIRAIENT\n" +
            "Impératif : SERS SERVONS SERVEZ\n" +
            "Participe présent : SERVANT\n" +
            "Participe passé : SERVI SERVIS SERVIE SERVIES\n";

        return BuildAllConj("servir", rawConjugation);
    }

    /// <summary>
    /// Model for fuir. FUIS cuts the prefix to 3 and FUYONS to 2 (Y against I), leaving FU. The
    /// four-entry past participle line is copied in order.
    /// </summary>
    private static VerbConjugation build53Conj()
    {
        var rawConjugation =
            "Infinitif : FUIR\n" +
            "Indicatif présent : FUIS FUIT FUYONS FUYEZ FUIENT\n" +
            "Indicatif imparfait : FUYAIS FUYAIT FUYIONS FUYIEZ FUYAIENT\n" +
            "Indicatif futur simple : FUIRAI FUIRAS FUIRA FUIRONS FUIREZ FUIRONT\n" +
            "Indicatif passé simple : FUIS FUIT FUÎMES FUÎTES FUIRENT\n" +
            "Subjonctif présent : FUIE FUIES FUYIONS FUYIEZ FUIENT\n" +
            "Subjonctif imparfait : FUISSE FUISSES FUÎT FUISSIONS FUISSIEZ FUISSENT\n" +
            "Conditionnel présent : FUIRAIS FUIRAIT FUIRIONS FUIRIEZ FUIRAIENT\n" +
            "Impératif : FUIS FUYONS FUYEZ\n" +
            "Participe présent : FUYANT\n" +
            "Participe passé : FUI FUIS FUIE FUIE\n";

        return BuildAllConj("fuir", rawConjugation);
    }

    /// <summary>
    /// Model for chauvir, whose past participle line has a single form; BuildAllConj stores just
    /// that one entry.
    /// </summary>
    private static VerbConjugation build54Conj()
    {
        var rawConjugation =
            "Infinitif : CHAUVIR\n" +
            "Indicatif présent : CHAUVIS CHAUVIT CHAUVONS CHAUVEZ CHAUVENT\n" +
            "Indicatif imparfait : CHAUVAIS CHAUVAIT CHAUVIONS CHAUVIEZ CHAUVAIENT\n" +
            "Indicatif futur simple : CHAUVIRAI CHAUVIRAS CHAUVIRA CHAUVIRONS CHAUVIREZ CHAUVIRONT\n" +
            "Indicatif passé simple : CHAUVIS CHAUVIT CHAUVÎMES CHAUVÎTES CHAUVIRENT\n" +
            "Subjonctif présent : CHAUVE CHAUVES CHAUVIONS CHAUVIEZ CHAUVENT\n" +
            "Subjonctif imparfait : CHAUVISSE CHAUVISSES CHAUVÎT CHAUVISSIONS CHAUVISSIEZ CHAUVISSENT\n" +
            "Conditionnel présent : CHAUVIRAIS CHAUVIRAIT CHAUVIRIONS CHAUVIRIEZ CHAUVIRAIENT\n" +
            "Impératif : CHAUVIS CHAUVONS CHAUVEZ\n" +
            "Participe présent : CHAUVANT\n" +
            "Participe passé : CHAUVI\n";

        return BuildAllConj("chauvir", rawConjugation);
    }

    /// <summary>
    /// Model for fleurir, which has a second stem. FLORISSAIS differs at index 2, so only FL is
    /// stripped. The ten-form imperfect becomes twelve slots, with FLEURISSAIS and FLORISSAIS each
    /// doubled, and both present participles are kept.
    /// </summary>
    private static VerbConjugation build60Conj()
    {
        var rawConjugation =
            "Infinitif : FLEURIR\n" +
            "Indicatif présent : FLEURIS FLEURIT FLEURISSONS FLEURISSEZ FLEURISSENT\n" +
            "Indicatif imparfait : FLEURISSAIS FLEURISSAIT FLEURISSIONS FLEURISSIEZ FLEURISSAIENT FLORISSAIS FLORISSAIT FLORISSIONS FLORISSIEZ FLORISSAIENT\n" +
            "Indicatif futur simple : FLEURIRAI FLEURIRAS FLEURIRA FLEURIRONS FLEURIREZ FLEURIRONT\n" +
            "Indicatif passé simple : FLEURIS FLEURIT FLEURÎMES FLEURÎTES FLEURIRENT\n" +
            "Subjonctif présent : FLEURISSE FLEURISSES FLEURISSIONS FLEURISSIEZ FLEURISSENT\n" +
            "Subjonctif imparfait : FLEURISSE FLEURISSES FLEURÎT FLEURISSIONS FLEURISSIEZ FLEURISSENT\n" +
            "Conditionnel présent : FLEURIRAIS FLEURIRAIT FLEURIRIONS FLEURIRIEZ FLEURIRAIENT\n" +
            "Impératif : FLEURIS FLEURISSONS FLEURISSEZ\n" +
            "Participe présent : FLEURISSANT FLORISSANT\n" +
            "Participe passé : FLEURI FLEURIS FLEURIE FLEURIES\n";

        return BuildAllConj("fleurir", rawConjugation);
    }

    /// <summary>
    /// Model for faillir, with ISS forms throughout and a single-form past participle.
    /// </summary>
    private static VerbConjugation build61Conj()
    {
        var rawConjugation =
            "Infinitif : FAILLIR\n" +
            "Indicatif présent : FAILLIS FAILLIT FAILLISSONS FAILLISSEZ FAILLISSENT\n" +
            "Indicatif imparfait : FAILLISSAIS FAILLISSAIT FAILLISSIONS FAILLISSIEZ FAILLISSAIENT\n" +
            "Indicatif futur simple : FAILLIRAI FAILLIRAS FAILLIRA FAILLIRONS FAILLIREZ FAILLIRONT\n" +
            "Indicatif passé simple : FAILLIS FAILLIT FAILLÎMES FAILLÎTES FAILLIRENT\n" +
            "Subjonctif présent : FAILLISSE FAILLISSES FAILLISSIONS FAILLISSIEZ FAILLISSENT\n" +
            "Subjonctif imparfait : FAILLISSE FAILLISSES FAILLÎT FAILLISSIONS FAILLISSIEZ FAILLISSENT\n" +
            "Conditionnel présent : FAILLIRAIS FAILLIRAIT FAILLIRIONS FAILLIRIEZ FAILLIRAIENT\n" +
            "Impératif : FAILLIS FAILLISSONS FAILLISSEZ\n" +
            "Participe présent : FAILLISSANT\n" +
            "Participe passé : FAILLI\n";

        return BuildAllConj("faillir", rawConjugation);
    }

    /// <summary>
    /// Model for mourir. MEURS differs at index 1 (E against O), so only M is stripped and forms
    /// like MORT are stored almost whole.
    /// </summary>
    private static VerbConjugation build62Conj()
    {
        var rawConjugation =
            "Infinitif : MOURIR\n" +
            "Indicatif présent : MEURS MEURT MOURONS MOUREZ MEURENT\n" +
            "Indicatif imparfait : MOURAIS MOURAIT MOURIONS MOURIEZ MOURAIENT\n" +
            "Indicatif futur simple : MOURRAI MOURRAS MOURRA MOURRONS MOURREZ MOURRONT\n" +
            "Indicatif passé simple : MOURUS MOURUT MOURÛMES MOURÛTES MOURURENT\n" +
            "Subjonctif présent : MEURE MEURES MOURIONS MOURIEZ MEURENT\n" +
            "Subjonctif imparfait : MOURUSSE MOURUSSES MOURÛT MOURUSSIONS MOURUSSIEZ MOURUSSENT\n" +
            "Conditionnel présent : MOURRAIS MOURRAIT MOURRIONS MOURRIEZ MOURRAIENT\n" +
            "Impératif : MEURS MOURONS MOUREZ\n" +
            "Participe présent : MOURANT\n" +
            "Participe passé : MORT MORTS MORTE MORTES\n";

        return BuildAllConj("mourir", rawConjugation);
    }

    /// <summary>
    /// Model for amuïr. Every form carries the Ï, so the prefix depends on
    /// TextTool.RemoveAccentuation being applied the same way to the base word and to the forms.
    /// </summary>
    private static VerbConjugation build63Conj()
    {
        var rawConjugation =
            "Infinitif : AMUÏR\n" +
            "Indicatif présent : AMUÏS AMUÏT AMUÏSSONS AMUÏSSEZ AMUÏSSENT\n" +
            "Indicatif imparfait : AMUÏSSAIS AMUÏSSAIT AMUÏSSIONS AMUÏSSIEZ AMUÏSSAIENT\n" +
            "Indicatif futur simple : AMUÏRAI AMUÏRAS AMUÏRA AMUÏRONS AMUÏREZ AMUÏRONT\n" +
            "Indicatif passé simple : AMUÏS AMUÏT AMUÏMES AMUÏTES AMUÏRENT\n" +
            "Subjonctif présent : AMUÏSSE AMUÏSSES AMUÏSSIONS AMUÏSSIEZ AMUÏSSENT\n" +
            "Subjonctif imparfait : AMUÏSSE AMUÏSSES AMUÏT AMUÏSSIONS AMUÏSSIEZ AMUÏSSENT\n" +
            "Conditionnel présent : AMUÏRAIS AMUÏRAIT AMUÏRIONS AMUÏRIEZ AMUÏRAIENT\n" +
            "Impératif : AMUÏS AMUÏSSONS AMUÏSSEZ\n" +
            "Participe présent : AMUÏSSANT\n" +
            "Participe passé : AMUÏ AMUÏS AMUÏE AMUÏES\n";

        return BuildAllConj("amuïr", rawConjugation);
    }

    /// <summary>
    /// Model for ouïr, which holds two full paradigms. OIS differs at index 1, so only O is
    /// stripped. The ten-form present indicative, imperfect and present subjunctive each become
    /// twelve slots. The six-form imperative is copied, and both present participles are kept.
    /// </summary>
    private static VerbConjugation build64Conj()
    {
        var rawConjugation =
            "Infinitif : OUÏR\n" +
            "Indicatif présent : OUÏS OUÏT OUÏSSONS OUÏSSEZ OUÏSSENT OIS OIT OYONS OYEZ OIENT\n" +
            "Indicatif imparfait : OUÏSSAIS OUÏSSAIT OUÏSSIONS OUÏSSIEZ OUÏSSAIENT OYAIS OYAIT OYIONS OYIEZ OYAIENT\n" +
            "Indicatif futur simple : OUÏRAI OUÏRAS OUÏRA OUÏRONS OUÏREZ OUÏRONT\n" +
            "Indicatif passé simple : OUÏS OUÏT OUÏMES OUÏTES OUÏRENT\n" +
            "Subjonctif présent : OUÏSSE OUÏSSES OUÏSSIONS OUÏSSIEZ OUÏSSENT OIE OIES OYIONS OYIEZ OIENT\n" +
            "Subjonctif imparfait : OUÏSSE OUÏSSES OUÏT OUÏSSIONS OUÏSSIEZ OUÏSSENT\n" +
            "Conditionnel présent : OUÏRAIS OUÏRAIT OUÏRIONS OUÏRIEZ OUÏRAIENT\n" +
            "Impératif : OUÏS OIS OUÏSSONS OYONS OUÏSSEZ OYEZ\n" +
            "Participe présent : OUÏSSANT OYANT\n" +
            "Participe passé : OUÏ OUÏS OUÏE OUÏES\n";

        return BuildAllConj("ouïr", rawConjugation);
    }

    /// <summary>
    /// Model for recevoir. Cedilla forms such as REÇOIS are compared after
    /// TextTool.RemoveAccentuation, and every line has five or six forms.
    /// </summary>
    private static VerbConjugation build70Conj()
    {
        var rawConjugation =
            "Infinitif : RECEVOIR\n" +
            "Indicatif présent : REÇOIS REÇOIT RECEVONS RECEVEZ REÇOIVENT\n" +
            "Indicatif imparfait : RECEVAIS RECEVAIT RECEVIONS RECEVIEZ RECEVAIENT\n" +
            "Indicatif futur simple : RECEVRAI RECEVRAS RECEVRA RECEVRONS RECEVREZ RECEVRONT\n" +
            "Indicatif passé simple : REÇUS REÇUT REÇÛMES REÇÛTES REÇURENT\n" +
            "Subjonctif présent : REÇOIVE REÇOIVES RECEVIONS RECEVIEZ REÇOIVENT\n" +
            "Subjonctif imparfait : REÇUSSE REÇUSSES REÇÛT REÇUSSIONS REÇUSSIEZ REÇUSSENT\n" +
            "Conditionnel présent : RECEVRAIS RECEVRAIT RECEVRIONS RECEVRIEZ RECEVRAIENT\n" +
            "Impératif : REÇOIS RECEVONS RECEVEZ\n" +
            "Participe présent : RECEVANT\n" +
            "Participe passé : REÇU REÇUS REÇUE REÇUES\n";

        return BuildAllConj("recevoir", rawConjugation);
    }

    /// <summary>
    /// Model for voir. VOIS cuts the prefix to 3, VOYONS to 2 and VERRAI to 1, so only V is
    /// stripped.
    /// </summary>
    private static VerbConjugation build71Conj()
    {
        var rawConjugation =
            "Infinitif : VOIR\n" +
            "Indicatif présent : VOIS VOIT VOYONS VOYEZ VOIENT\n" +
            "Indicatif imparfait : VOYAIS VOYAIT VOYIONS VOYIEZ VOYAIENT\n" +
            "Indicatif futur simple : VERRAI VERRAS VERRA VERRONS VERREZ VERRONT\n" +
            "Indicatif passé simple : VIS VIT VÎMES VÎTES VIRENT\n" +
            "Subjonctif présent : VOIE VOIES VOYIONS VOYIEZ VOIENT\n" +
            "Subjonctif imparfait : VISSE VISSES VÎT VISSIONS VISSIEZ VISSENT\n" +
            "Conditionnel présent : VERRAIS VERRAIT VERRIONS VERRIEZ VERRAIENT\n" +
            "Impératif : VOIS VOYONS VOYEZ\n" +
            "Participe présent : VOYANT\n" +
            "Participe passé : VU VUS VUE VUES\n";

        return BuildAllConj("voir", rawConjugation);
    }

    /// <summary>
    /// Model for prévoir, which uses PRÉVOIRAI in the future where voir uses VERRAI; the shape of
    /// every line is the same.
    /// </summary>
    private static VerbConjugation build72Conj()
    {
        var rawConjugation =
            "Infinitif : PRÉVOIR\n" +
            "Indicatif présent : PRÉVOIS PRÉVOIT PRÉVOYONS PRÉVOYEZ PRÉVOIENT\n" +
            "Indicatif imparfait : PRÉVOYAIS PRÉVOYAIT PRÉVOYIONS PRÉVOYIEZ PRÉVOYAIENT\n" +
            "Indicatif futur simple : PRÉVOIRAI PRÉVOIRAS PRÉVOIRA PRÉVOIRONS PRÉVOIREZ PRÉVOIRONT\n" +
            "Indicatif passé simple : PRÉVIS PRÉVIT PRÉVÎMES PRÉVÎTES PRÉVIRENT\n" +
            "Subjonctif présent : PRÉVOIE PRÉVOIES PRÉVOYIONS PRÉVOYIEZ PRÉVOIENT\n" +
            "Subjonctif imparfait : PRÉVISSE PRÉVISSES PRÉVÎT PRÉVISSIONS PRÉVISSIEZ PRÉVISSENT\n" +
            "Conditionnel présent : PRÉVOIRAIS PRÉVOIRAIT PRÉVOIRIONS PRÉVOIRIEZ PRÉVOIRAIENT\n" +
            "Impératif : PRÉVOIS PRÉVOYONS PRÉVOYEZ\n" +
            "Participe présent : PRÉVOYANT\n" +
            "Participe passé : PRÉVU PRÉVUS PRÉVUE PRÉVUES\n";

        return BuildAllConj("prévoir", rawConjugation);
    }

    /// <summary>
    /// Model for pourvoir, where the prefix shrinks step by step. POURVOIS gives 7, POURVOYONS 6
    /// and the passé simple POURVUS 5, so POURV is stripped.
    /// </summary>
    private static VerbConjugation build73Conj()
    {
        var rawConjugation =
            "Infinitif : POURVOIR\n" +
            "Indicatif présent : POURVOIS POURVOIT POURVOYONS POURVOYEZ POURVOIENT\n" +
            "Indicatif imparfait : POURVOYAIS POURVOYAIT POURVOYIONS POURVOYIEZ POURVOYAIENT\n" +
            "Indicatif futur simple : POURVOIRAI POURVOIRAS POURVOIRA POURVOIRONS POURVOIREZ POURVOIRONT\n" +
            "Indicatif passé simple : POURVUS POURVUT POURVÛMES POURVÛTES POURVURENT\n" +
            "Subjonctif présent : POURVOIE POURVOIES POURVOYIONS POURVOYIEZ POURVOIENT\n" +
            "Subjonctif imparfait : POURVUSSE POURVUSSES POURVÛT POURVUSSIONS POURVUSSIEZ POURVUSSENT\n" +
            "Conditionnel présent : POURVOIRAIS POURVOIRAIT POURVOIRIONS POURVOIRIEZ POURVOIRAIENT\n" +
            "Impératif : POURVOIS POURVOYONS POURVOYEZ\n" +
            "Participe présent : POURVOYANT\n" +
            "Participe passé : POURVU POURVUS POURVUE POURVUES\n";

        return BuildAllConj("pourvoir", rawConjugation);
    }

    /// <summary>
    /// Model for savoir. SAIS cuts the prefix to 2 and SUS to 1, leaving S.
    /// </summary>
    private static VerbConjugation build74Conj()
    {
        var rawConjugation =
            "Infinitif : SAVOIR\n" +
            "Indicatif présent : SAIS SAIT SAVONS SAVEZ SAVENT\n" +
            "Indicatif imparfait : SAVAIS SAVAIT SAVIONS SAVIEZ SAVAIENT\n" +
            "Indicatif futur simple : SAURAI SAURAS SAURA SAURONS SAUREZ SAURONT\n" +
            "Indicatif passé simple : SUS SUT SÛMES SÛTES SURENT\n" +
            "Subjonctif présent : SACHE SACHES SACHIONS SACHIEZ SACHENT\n" +
            "Subjonctif imparfait : SUSSE SUSSES SÛT SUSSIONS SUSSIEZ SUSSENT\n" +
            "Conditionnel présent : SAURAIS SAURAIT SAURIONS SAURIEZ SAURAIENT\n" +
            "Impératif : SACHE SACHONS SACHEZ\n" +
            "Participe présent : SACHANT\n" +
            "Participe passé : SU SUS SUE SUES\n";

        return BuildAllConj("savoir", rawConjugation);
    }

    /// <summary>
    /// Model for devoir. DOIS differs at index 1, so only D is stripped; the past participle keeps
    /// DÛ beside DUS, DUE and DUES.
    /// </summary>
    private static VerbConjugation build75Conj()
    {
        var rawConjugation =
            "Infinitif : DEVOIR\n" +
            "Indicatif présent : DOIS DOIT DEVONS DEVEZ DOIVENT\n" +
            "Indicatif imparfait : DEVAIS DEVAIT DEVIONS DEVIEZ DEVAIENT\n" +
            "Indicatif futur simple : DEVRAI DEVRAS DEVRA DEVRONS DEVREZ DEVRONT\n" +
            "Indicatif passé simple : DUS DUT DÛMES DÛTES DURENT\n" +
            "Subjonctif présent : DOIVE DOIVES DEVIONS DEVIEZ DOIVENT\n" +
            "Subjonctif imparfait : DUSSE DUSSES DÛT DUSSIONS DUSSIEZ DUSSENT\n" +
            "Conditionnel présent : DEVRAIS DEVRAIT DEVRIONS DEVRIEZ DEVRAIENT\n" +
            "Impératif : DOIS DEVONS DEVEZ\n" +
            "Participe présent : DEVANT\n" +
            "Participe passé : DÛ DUS DUE DUES\n";

        return BuildAllConj("devoir", rawConjugation);
    }

    /// <summary>
    /// Model for pouvoir, which has no Impératif line. That label search returns -1, nothing is
    /// consumed, and the imperative list stays empty. The six-form present, including PUIS, is
    /// copied as is, and the past participle has one form. PEUX cuts the prefix to 1.
    /// </summary>
    private static VerbConjugation build76Conj()
    {
        var rawConjugation =
            "Infinitif : POUVOIR\n" +
            "Indicatif présent : PEUX PUIS PEUT POUVONS POUVEZ PEUVENT\n" +
            "Indicatif imparfait : POUVAIS POUVAIT POUVIONS POUVIEZ POUVAIENT\n" +
            "Indicatif futur simple : POURRAI POURRAS POURRA POURRONS POURREZ POURRONT\n" +
            "Indicatif passé simple : PUS PUT PÛMES PÛTES PURENT\n" +
            "Subjonctif présent : PUISSE PUISSES PUISSIONS PUISSIEZ PUISSENT\n" +
            "Subjonctif imparfait : PUSSE PUSSES PÛT PUSSIONS PUSSIEZ PUSSENT\n" +
            "Conditionnel présent : POURRAIS POURRAIT POURRIONS POURRIEZ POURRAIENT\n" +
            "Participe présent : POUVANT\n" +
            "Participe passé : PU\n";

        return BuildAllConj("pouvoir", rawConjugation);
    }

    /// <summary>
    /// Model for mouvoir. MEUS differs at index 1, so only M is stripped; the past participle keeps
    /// MÛ.
    /// </summary>
    private static VerbConjugation build77Conj()
    {
        var rawConjugation =
            "Infinitif : MOUVOIR\n" +
            "Indicatif présent : MEUS MEUT MOUVONS MOUVEZ MEUVENT\n" +
            "Indicatif imparfait : MOUVAIS MOUVAIT MOUVIONS MOUVIEZ MOUVAIENT\n" +
            "Indicatif futur simple : MOUVRAI MOUVRAS MOUVRA MOUVRONS MOUVREZ MOUVRONT\n" +
            "Indicatif passé simple : MUS MUT MÛMES MÛTES MURENT\n" +
            "Subjonctif présent : MEUVE MEUVES MOUVIONS MOUVIEZ MEUVENT\n" +
            "Subjonctif imparfait : MUSSE MUSSES MÛT MUSSIONS MUSSIEZ MUSSENT\n" +
            "Conditionnel présent : MOUVRAIS MOUVRAIT MOUVRIONS MOUVRIEZ MOUVRAIENT\n" +
            "Impératif : MEUS MOUVONS MOUVEZ\n" +
            "Participe présent : MOUVANT\n" +
            "Participe passé : MÛ MUS MUE MUES\n";

        return BuildAllConj("mouvoir", rawConjugation);
    }

    /// <summary>
    /// Model for valoir. VAUX differs at index 2 (U against L), leaving the prefix VA.
    /// </summary>
    private static VerbConjugation build78Conj()
    {
        var rawConjugation =
            "Infinitif : VALOIR\n" +
            "Indicatif présent : VAUX VAUT VALONS VALEZ VALENT\n" +
            "Indicatif imparfait : VALAIS VALAIT VALIONS VALIEZ VALAIENT\n" +
            "Indicatif futur simple : VAUDRAI VAUDRAS VAUDRA VAUDRONS VAUDREZ VAUDRONT\n" +
            "Indicatif passé simple : VALUS VALUT VALÛMES VALÛTES VALURENT\n" +
            "Subjonctif présent : VAILLE VAILLES VALIONS VALIEZ VAILLENT\n" +
            "Subjonctif imparfait : VALUSSE VALUSSES VALÛT VALUSSIONS VALUSSIEZ VALUSSENT\n" +
            "Conditionnel présent : VAUDRAIS VAUDRAIT VAUDRIONS VAUDRIEZ VAUDRAIENT\n" +
            "Impératif : VAUX VALONS VALEZ\n" +
            "Participe présent : VALANT\n" +
            "Participe passé : VALU VALUS VALUE VALUES\n";

        return BuildAllConj("valoir", rawConjugation);
    }

    /// <summary>
    /// Model for prévaloir. Unlike valoir, its present subjunctive is PRÉVALE, but every line still
    /// has five or six forms.
    /// </summary>
    private static VerbConjugation build79Conj()
    {
        var rawConjugation =
            "Infinitif : PRÉVALOIR\n" +
            "Indicatif présent : PRÉVAUX PRÉVAUT PRÉVALONS PRÉVALEZ PRÉVALENT\n" +
            "Indicatif imparfait : PRÉVALAIS PRÉVALAIT PRÉVALIONS PRÉVALIEZ PRÉVALAIENT\n" +
            "Indicatif futur simple : PRÉVAUDRAI PRÉVAUDRAS PRÉVAUDRA PRÉVAUDRONS PRÉVAUDREZ PRÉVAUDRONT\n" +
            "Indicatif passé simple : PRÉVALUS PRÉVALUT PRÉVALÛMES PRÉVALÛTES PRÉVALURENT\n" +
            "Subjonctif présent : PRÉVALE PRÉVALES PRÉVALIONS PRÉVALIEZ PRÉVALENT\n" +
            "Subjonctif imparfait : PRÉVALUSSE PRÉVALUSSES PRÉVALÛT PRÉVALUSSIONS PRÉVALUSSIEZ PRÉVALUSSENT\n" +
            "Conditionnel présent : PRÉVAUDRAIS PRÉVAUDRAIT PRÉVAUDRIONS PRÉVAUDRIEZ PRÉVAUDRAIENT\n" +
            "Impératif : PRÉVAUX PRÉVALONS PRÉVALEZ\n" +
            "Participe présent : PRÉVALANT\n" +
            "Participe passé : PRÉVALU PRÉVALUS PRÉVALUE PRÉVALUES\n";

        return BuildAllConj("prévaloir", rawConjugation);
    }

    /// <summary>
    /// Model for vouloir. Its imperative lists six forms and is copied in order, and VEUX cuts the
    /// prefix to 1.
    /// </summary>
    private static VerbConjugation build80Conj()
    {
        var rawConjugation =
            "Infinitif : VOULOIR\n" +
            "Indicatif présent : VEUX VEUT VOULONS VOULEZ VEULENT\n" +
            "Indicatif imparfait : VOULAIS VOULAIT VOULIONS VOULIEZ VOULAIENT\n" +
            "Indicatif futur simple : VOUDRAI VOUDRAS VOUDRA VOUDRONS VOUDREZ VOUDRONT\n" +
            "Indicatif passé simple : VOULUS VOULUT VOULÛMES VOULÛTES VOULURENT\n" +
            "Subjonctif présent : VEUILLE VEUILLES VOULIONS VOULIEZ VEUILLENT\n" +
            "Subjonctif imparfait : VOULUSSE VOULUSSES VOULÛT VOULUSSIONS VOULUSSIEZ VOULUSSENT\n" +
            "Conditionnel présent : VOUDRAIS VOUDRAIT VOUDRIONS VOUDRIEZ VOUDRAIENT\n" +
            "Impératif : VEUX VEUILLE VOULONS VEUILLONS VOULEZ VEUILLEZ\n" +
            "Participe présent : VOULANT\n" +
            "Participe passé : VOULU VOULUS VOULUE VOULUES\n";

        return BuildAllConj("vouloir", rawConjugation);
    }

    /// <summary>
    /// Model for asseoir, with two complete spellings on most lines. ASSIEDS differs at index 3, so
    /// ASS is stripped. The ten-form present indicative, imperfect, present subjunctive and
    /// conditional each become twelve slots. The twelve-form future and six-form imperative are
    /// copied, and the past participle has three forms.
    /// </summary>
    private static VerbConjugation build81Conj()
    {
        var rawConjugation =
            "Infinitif : ASSEOIR\n" +
            "Indicatif présent : ASSIEDS ASSIED ASSEYONS ASSEYEZ ASSEYENT ASSOIS ASSOIT ASSOYONS ASSOYEZ ASSOIENT\n" +
            "Indicatif imparfait : ASSEYAIS ASSEYAIT ASSEYIONS ASSEYIEZ ASSEYAIENT ASSOYAIS ASSOYAIT ASSOYIONS ASSOYIEZ ASSOYAIENT\n" +
            "Indicatif futur simple : ASSIÉRAI ASSIÉRAS ASSIÉRA ASSIÉRONS ASSIÉREZ ASSIÉRONT ASSOIRAI ASSOIRAS ASSOIRA ASSOIRONS ASSOIREZ ASSOIRONT\n" +
            "Indicatif passé simple : ASSIS ASSIT ASSÎMES ASSÎTES ASSIRENT\n" +
            "Subjonctif présent : ASSEYE ASSEYES ASSEYIONS ASSEYIEZ ASSEYENT ASSOIE ASSOIES ASSOYIONS ASSOYIEZ ASSOIENT\n" +
            "Subjonctif imparfait : ASSISSE ASSISSES ASSÎT ASSISSIONS ASSISSIEZ ASSISSENT\n" +
            "Conditionnel présent : ASSIÉRAIS ASSIÉRAIT ASSIÉRIONS ASSIÉRIEZ ASSIÉRAIENT ASSOIRAIS ASSOIRAIT ASSOIRIONS ASSOIRIEZ ASSOIRAIENT\n" +
            "Impératif : ASSIEDS ASSOIS ASSEYONS ASSOYONS ASSEYEZ ASSOYEZ\n" +
            "Participe présent : ASSEYANT ASSOYANT\n" +
            "Participe passé : ASSIS ASSISE ASSISES\n";

        return BuildAllConj("asseoir", rawConjugation);
    }

    /// <summary>
    /// Model for surseoir. Its twelve-form future and ten-form conditional each hold the SURSEOIR
    /// and SURSOIR runs, and its past participle has three forms.
    /// </summary>
    private static VerbConjugation build82Conj()
    {
        var rawConjugation =
            "Infinitif : SURSEOIR\n" +
            "Indicatif présent : SURSOIS SURSOIT SURSOYONS SURSOYEZ SURSOIENT\n" +
            "Indicatif imparfait : SURSOYAIS SURSOYAIT SURSOYIONS SURSOYIEZ SURSOYAIENT\n" +
            "Indicatif futur simple : SURSEOIRAI SURSEOIRAS SURSEOIRA SURSEOIRONS SURSEOIREZ SURSEOIRONT SURSOIRAI SURSOIRAS SURSOIRA SURSOIRONS SURSOIREZ SURSOIRONT\n" +
            "Indicatif passé simple : SURSIS SURSIT SURSÎMES SURSÎTES SURSIRENT\n" +
            "Subjonctif présent : SURSOIE SURSOIES SURSOYIONS SURSOYIEZ SURSOIENT\n" +
            "Subjonctif imparfait : SURSISSE SURSISSES SURSÎT SURSISSIONS SURSISSIEZ SURSISSENT\n" +
            "Conditionnel présent : SURSEOIRAIS SURSEOIRAIT SURSEOIRIONS SURSEOIRIEZ SURSEOIRAIENT SURSOIRAIS SURSOIRAIT SURSOIRIONS SURSOIRIEZ SURSOIRAIENT\n" +
            "Impératif : SURSOIS SURSOYONS SURSOYEZ\n" +
            "Participe présent : SURSOYANT\n" +
            "Participe passé : SURSIS SURSISE SURSISES\n";

        return BuildAllConj("surseoir", rawConjugation);
    }

    /// <summary>
    /// Model for choir. The two future runs, CHOIRAI and CHERRAI, are copied as twelve forms, and
    /// the ten-form conditional is widened to twelve.
    /// </summary>
    private static VerbConjugation build83Conj()
    {
        var rawConjugation =
            "Infinitif : CHOIR\n" +
            "Indicatif présent : CHOIS CHOIT CHOYONS CHOYEZ CHOIENT\n" +
            "Indicatif imparfait : CHOYAIS CHOYAIT CHOYIONS CHOYIEZ CHOYAIENT\n" +
            "Indicatif futur simple : CHOIRAI CHOIRAS CHOIRA CHOIRONS CHOIREZ CHOIRONT CHERRAI CHERRAS CHERRA CHERRONS CHERREZ CHERRONT\n" +
            "Indicatif passé simple : CHUS CHUT CHÛMES CHÛTES CHURENT\n" +
            "Subjonctif présent : CHOIE CHOIES CHOYIONS CHOYIEZ CHOIENT\n" +
            "Subjonctif imparfait : CHUSSE CHUSSES CHÛT CHUSSIONS CHUSSIEZ CHUSSENT\n" +
            "Conditionnel présent : CHOIRAIS CHOIRAIT CHOIRIONS CHOIRIEZ CHOIRAIENT CHERRAIS CHERRAIT CHERRIONS CHERRIEZ CHERRAIENT\n" +
            "Impératif : CHOIS CHOYONS CHOYEZ\n" +
            "Participe présent : CHOYANT\n" +
            "Participe passé : CHU CHUS CHUE CHUES\n";

        return BuildAllConj("choir", rawConjugation);
    }

    /// <summary>
    /// Model for déchoir. The present indicative ends with DÉCHET after five regular forms, making
    /// six entries that BuildAllConj copies in order without doubling. The future and conditional
    /// hold two runs each, and both present participles are kept.
    /// </summary>
    private static VerbConjugation build84Conj()
    {
        var rawConjugation =
            "Infinitif : DÉCHOIR\n" +
            "Indicatif présent : DÉCHOIS DÉCHOIT DÉCHOYONS DÉCHOYEZ DÉCHOIENT DÉCHET\n" +
            "Indicatif imparfait : DÉCHOYAIS DÉCHOYAIT DÉCHOYIONS DÉCHOYIEZ DÉCHOYAIENT\n" +
            "Indicatif futur simple : DÉCHOIRAI DÉCHOIRAS DÉCHOIRA DÉCHOIRONS DÉCHOIREZ DÉCHOIRONT DÉCHERRAI DÉCHERRAS DÉCHERRA DÉCHERRONS DÉCHERREZ DÉCHERRONT\n" +
            "Indicatif passé simple : DÉCHUS DÉCHUT DÉCHÛMES DÉCHÛTES DÉCHURENT\n" +
            "Subjonctif présent : DÉCHOIE DÉCHOIES DÉCHOYIONS DÉCHOYIEZ DÉCHOIENT\n" +
            "Subjonctif imparfait : DÉCHUSSE DÉCHUSSES DÉCHÛT DÉCHUSSIONS DÉCHUSSIEZ DÉCHUSSENT\n" +
            "Conditionnel présent : DÉCHOIRAIS DÉCHOIRAIT DÉCHOIRIONS DÉCHOIRIEZ DÉCHOIRAIENT DÉCHERRAIS DÉCHERRAIT DÉCHERRIONS DÉCHERRIEZ DÉCHERRAIENT\n" +
            "Impératif : DÉCHOIS DÉCHOYONS DÉCHOYEZ\n" +
            "Participe présent : DÉCHÉANT DÉCHOYANT\n" +
            "Participe passé : DÉCHU DÉCHUS DÉCHUE DÉCHUES\n";

        return BuildAllConj("déchoir", rawConjugation);
    }

    /// <summary>
    /// Model for échoir, with very short lines. Its four-form lines are copied. The two-form passé
    /// simple becomes ÉCHUT, ÉCHUT, ÉCHURENT, and the two-form present subjunctive becomes ÉCHOIE,
    /// ÉCHOIENT, ÉCHOIE. There is no Impératif line, so that list stays empty.
    /// </summary>
    private static VerbConjugation build85Conj()
    {
        var rawConjugation =
            "Infinitif : ÉCHOIR\n" +
            "Indicatif présent : ÉCHOIT ÉCHET ÉCHOIENT ÉCHÉENT\n" +
            "Indicatif imparfait : ÉCHOYAIT ÉCHÉAIT ÉCHOYAIENT ÉCHÉAIENT\n" +
            "Indicatif futur simple : ÉCHOIRA ÉCHERRA ÉCHOIRONT ÉCHERRONT\n" +
            "Indicatif passé simple : ÉCHUT ÉCHURENT\n" +
            "Subjonctif présent : ÉCHOIE ÉCHOIENT\n" +
            "Subjonctif imparfait : ÉCHÛT ÉCHUSSENT\n" +
            "Conditionnel présent : ÉCHOIRAIT ÉCHERRAIT ÉCHOIRAIENT ÉCHERRAIENT\n" +
            "Participe présent : ÉCHÉANT ÉCHOYANT\n" +
            "Participe passé : ÉCHU ÉCHUS ÉCHUE ÉCHUES\n";

        return BuildAllConj("échoir", rawConjugation);
    }

    /// <summary>
    /// Model for émouvoir, built like mouvoir with a leading É; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build86Conj()
    {
        var rawConjugation =
            "Infinitif : ÉMOUVOIR\n" +
            "Indicatif présent : ÉMEUS ÉMEUT ÉMOUVONS ÉMOUVEZ ÉMEUVENT\n" +
            "Indicatif imparfait : ÉMOUVAIS ÉMOUVAIT ÉMOUVIONS ÉMOUVIEZ ÉMOUVAIENT\n" +
            "Indicatif futur simple : ÉMOUVRAI ÉMOUVRAS ÉMOUVRA ÉMOUVRONS ÉMOUVREZ ÉMOUVRONT\n" +
            "Indicatif passé simple : ÉMUS ÉMUT ÉMÛMES ÉMÛTES ÉMURENT\n" +
            "Subjonctif présent : ÉMEUVE ÉMEUVES ÉMOUVIONS ÉMOUVIEZ ÉMEUVENT\n" +
            "Subjonctif imparfait : ÉMUSSE ÉMUSSES ÉMÛT ÉMUSSIONS ÉMUSSIEZ ÉMUSSENT\n" +
            "Conditionnel présent : ÉMOUVRAIS ÉMOUVRAIT ÉMOUVRIONS ÉMOUVRIEZ ÉMOUVRAIENT\n" +
            "Impératif : ÉMEUS ÉMOUVONS ÉMOUVEZ\n" +
            "Participe présent : ÉMOUVANT\n" +
            "Participe passé : ÉMU ÉMUS ÉMUE ÉMUES\n";

        return BuildAllConj("émouvoir", rawConjugation);
    }

    /// <summary>
    /// Model for tendre. TENDS differs at index 4 and TEND is only 4 long, so TEND is stripped. The
    /// five-form present then becomes the endings S, S, an empty string, ONS, EZ, ENT.
    /// </summary>
    private static VerbConjugation build90Conj()
    {
        var rawConjugation =
            "Infinitif : TENDRE\n" +
            "Indicatif présent : TENDS TEND TENDONS TENDEZ TENDENT\n" +
            "Indicatif imparfait : TENDAIS TENDAIT TENDIONS TENDIEZ TENDAIENT\n" +
            "Indicatif futur simple : TENDRAI TENDRAS TENDRA TENDRONS TENDREZ TENDRONT\n" +
            "Indicatif passé simple : TENDIS TENDIT TENDÎMES TENDÎTES TENDIRENT\n" +
            "Subjonctif présent : TENDE TENDES TENDIONS TENDIEZ TENDENT\n" +
            "Subjonctif imparfait : TENDISSE TENDISSES TENDÎT TENDISSIONS TENDISSIEZ TENDISSENT\n" +
            "Conditionnel présent : TENDRAIS TENDRAIT TENDRIONS TENDRIEZ TENDRAIENT\n" +
            "Impératif : TENDS TENDONS TENDEZ\n" +
            "Participe présent : TENDANT\n" +
            "Participe passé : TENDU TENDUS TENDUE TENDUES\n";

        return BuildAllConj("tendre", rawConjugation);
    }

    /// <summary>
    /// Model for prendre. PRENONS cuts the prefix to 4 and PRIS to 2, so only PR is stripped; the
    /// past participle has three forms.
    /// </summary>
    private static VerbConjugation build91Conj()
    {
        var rawConjugation =
            "Infinitif : PRENDRE\n" +
            "Indicatif présent : PRENDS PREND PRENONS PRENEZ PRENNENT\n" +
            "Indicatif imparfait : PRENAIS PRENAIT PRENIONS PRENIEZ PRENAIENT\n" +
            "Indicatif futur simple : PRENDRAI PRENDRAS PRENDRA PRENDRONS PRENDREZ PRENDRONT\n" +
            "Indicatif passé simple : PRIS PRIT PRÎMES PRÎTES PRIRENT\n" +
            "Subjonctif présent : PRENNE PRENNES PRENIONS PRENIEZ PRENNENT\n" +
            "Subjonctif imparfait : PRISSE PRISSES PRÎT PRISSIONS PRISSIEZ PRISSENT\n" +
            "Conditionnel présent : PRENDRAIS PRENDRAIT PRENDRIONS PRENDRIEZ PRENDRAIENT\n" +
            "Impératif : PRENDS PRENONS PRENEZ\n" +
            "Participe présent : PRENANT\n" +
            "Participe passé : PRIS PRISE PRISES\n";

        return BuildAllConj("prendre", rawConjugation);
    }

    /// <summary>
    /// Model for peindre. PEINS keeps the prefix at 4, and PEIGNONS differs at index 3 (G against
    /// N), so PEI is stripped. The endings are NS, NT, GNONS and so on.
    /// </summary>
    private static VerbConjugation build92Conj()
    {
        var rawConjugation =
            "Infinitif : PEINDRE\n" +
            "Indicatif présent : PEINS PEINT PEIGNONS PEIGNEZ PEIGNENT\n" +
            "Indicatif imparfait : PEIGNAIS PEIGNAIT PEIGNIONS PEIGNIEZ PEIGNAIENT\n" +
            "Indicatif futur simple : PEINDRAI PEINDRAS PEINDRA PEINDRONS PEINDREZ PEINDRONT\n" +
            "Indicatif passé simple : PEIGNIS PEIGNIT PEIGNÎMES PEIGNÎTES PEIGNIRENT\n" +
            "Subjonctif présent : PEIGNE PEIGNES PEIGNIONS PEIGNIEZ PEIGNENT\n" +
            "Subjonctif imparfait : PEIGNISSE PEIGNISSES PEIGNÎT PEIGNISSIONS PEIGNISSIEZ PEIGNISSENT\n" +
            "Conditionnel présent : PEINDRAIS PEINDRAIT PEINDRIONS PEINDRIEZ PEINDRAIENT\n" +
            "Impératif : PEINS PEIGNONS PEIGNEZ\n" +
            "Participe présent : PEIGNANT\n" +
            "Participe passé : PEINT PEINTS PEINTE PEINTES\n";

        return BuildAllConj("peindre", rawConjugation);
    }

    /// <summary>
    /// Model for joindre, shaped exactly like peindre: JOIGNONS sets the prefix to JOI.
    /// </summary>
    private static VerbConjugation build93Conj()
    {
        var rawConjugation =
            "Infinitif : JOINDRE\n" +
            "Indicatif présent : JOINS JOINT JOIGNONS JOIGNEZ JOIGNENT\n" +
            "Indicatif imparfait : JOIGNAIS JOIGNAIT JOIGNIONS JOIGNIEZ JOIGNAIENT\n" +
            "Indicatif futur simple : JOINDRAI JOINDRAS JOINDRA JOINDRONS JOINDREZ JOINDRONT\n" +
            "Indicatif passé simple : JOIGNIS JOIGNIT JOIGNÎMES JOIGNÎTES JOIGNIRENT\n" +
            "Subjonctif présent : JOIGNE JOIGNES JOIGNIONS JOIGNIEZ JOIGNENT\n" +
            "Subjonctif imparfait : JOIGNISSE JOIGNISSES JOIGNÎT JOIGNISSIONS JOIGNISSIEZ JOIGNISSENT\n" +
            "Conditionnel présent : JOINDRAIS JOINDRAIT JOINDRIONS JOINDRIEZ JOINDRAIENT\n" +
            "Impératif : JOINS JOIGNONS JOIGNEZ\n" +
            "Participe présent : JOIGNANT\n" +
            "Participe passé : JOINT JOINTS JOINTE JOINTES\n";

        return BuildAllConj("joindre", rawConjugation);
    }

    /// <summary>
    /// Model for plaindre. PLAIGNONS differs at index 4, so PLAI is stripped.
    /// </summary>
    private static VerbConjugation build94Conj()
    {
        var rawConjugation =
            "Infinitif : PLAINDRE\n" +
            "Indicatif présent : PLAINS PLAINT PLAIGNONS PLAIGNEZ PLAIGNENT\n" +
            "Indicatif imparfait : PLAIGNAIS PLAIGNAIT PLAIGNIONS PLAIGNIEZ PLAIGNAIENT\n" +
            "Indicatif futur simple : PLAINDRAI PLAINDRAS PLAINDRA PLAINDRONS PLAINDREZ PLAINDRONT\n" +
            "Indicatif passé simple : PLAIGNIS PLAIGNIT PLAIGNÎMES PLAIGNÎTES PLAIGNIRENT\n" +
            "Subjonctif présent : PLAIGNE PLAIGNES PLAIGNIONS PLAIGNIEZ PLAIGNENT\n" +
            "Subjonctif imparfait : PLAIGNISSE PLAIGNISSES PLAIGNÎT PLAIGNISSIONS PLAIGNISSIEZ PLAIGNISSENT\n" +
            "Conditionnel présent : PLAINDRAIS PLAINDRAIT PLAINDRIONS PLAINDRIEZ PLAINDRAIENT\n" +
            "Impératif : PLAINS PLAIGNONS PLAIGNEZ\n" +
            "Participe présent : PLAIGNANT\n" +
            "Participe passé : PLAINT PLAINTS PLAINTE PLAINTES\n";

        return BuildAllConj("plaindre", rawConjugation);
    }

    /// <summary>
    /// Model for résoudre. Its past participle lists nine forms, the largest count BuildAllConj
    /// accepts there, and all nine are copied in order.
    /// </summary>
    private static VerbConjugation build95Conj()
    {
        var rawConjugation =
            "Infinitif : RÉSOUDRE\n" +
            "Indicatif présent : RÉSOUS RÉSOUT RÉSOLVONS RÉSOLVEZ RÉSOLVENT\n" +
            "Indicatif imparfait : RÉSOLVAIS RÉSOLVAIT RÉSOLVIONS RÉSOLVIEZ RÉSOLVAIENT\n" +
            "Indicatif futur simple : RÉSOUDRAI RÉSOUDRAS RÉSOUDRA RÉSOUDRONS RÉSOUDREZ RÉSOUDRONT\n" +
            "Indicatif passé simple : RÉSOLUS RÉSOLUT RÉSOLÛMES RÉSOLÛTES RÉSOLURENT\n" +
            "Subjonctif présent : RÉSOLVE RÉSOLVES RÉSOLVIONS RÉSOLVIEZ RÉSOLVENT\n" +
            "Subjonctif imparfait : RÉSOLUSSE RÉSOLUSSES RÉSOLÛT RÉSOLUSSIONS RÉSOLUSSIEZ RÉSOLUSSENT\n" +
            "Conditionnel présent : RÉSOUDRAIS RÉSOUDRAIT RÉSOUDRIONS RÉSOUDRIEZ RÉSOUDRAIENT\n" +
            "Impératif : RÉSOUS RÉSOLVONS RÉSOLVEZ\n" +
            "Participe présent : RÉSOLVANT\n" +
            "Participe passé : RÉSOLU RÉSOLUS RÉSOLUE RÉSOLUES RÉSOUS RÉSOUT RÉSOUTS RÉSOUTE RÉSOUTES\n";

        return BuildAllConj("résoudre", rawConjugation);
    }

    /// <summary>
    /// Model for absoudre. Its five-form past participle is copied in order; unlike the conjugated
    /// tenses, participle lines are never widened.
    /// </summary>
    private static VerbConjugation build96Conj()
    {
        var rawConjugation =
            "Infinitif : ABSOUDRE\n" +
            "Indicatif présent : ABSOUS ABSOUT ABSOLVONS ABSOLVEZ ABSOLVENT\n" +
            "Indicatif imparfait : ABSOLVAIS ABSOLVAIT ABSOLVIONS ABSOLVIEZ ABSOLVAIENT\n" +
            "Indicatif futur simple : ABSOUDRAI ABSOUDRAS ABSOUDRA ABSOUDRONS ABSOUDREZ ABSOUDRONT\n" +
            "Indicatif passé simple : ABSOLUS ABSOLUT ABSOLÛMES ABSOLÛTES ABSOLURENT\n" +
            "Subjonctif présent : ABSOLVE ABSOLVES ABSOLVIONS ABSOLVIEZ ABSOLVENT\n" +
            "Subjonctif imparfait : ABSOLUSSE ABSOLUSSES ABSOLÛT ABSOLUSSIONS ABSOLUSSIEZ ABSOLUSSENT\n" +
            "Conditionnel présent : ABSOUDRAIS ABSOUDRAIT ABSOUDRIONS ABSOUDRIEZ ABSOUDRAIENT\n" +
            "Impératif : ABSOUS ABSOLVONS ABSOLVEZ\n" +
            "Participe présent : ABSOLVANT\n" +
            "Participe passé : ABSOUS ABSOUT ABSOUTE ABSOUTS ABSOUTES\n";

        return BuildAllConj("absoudre", rawConjugation);
    }

    /// <summary>
    /// Model for coudre. COUSONS differs at index 3 (S against D), so COU is stripped.
    /// </summary>
    private static VerbConjugation build97Conj()
    {
        var rawConjugation =
            "Infinitif : COUDRE\n" +
            "Indicatif présent : COUDS COUD COUSONS COUSEZ COUSENT\n" +
            "Indicatif imparfait : COUSAIS COUSAIT COUSIONS COUSIEZ COUSAIENT\n" +
            "Indicatif futur simple : COUDRAI COUDRAS COUDRA COUDRONS COUDREZ COUDRONT\n" +
            "Indicatif passé simple : COUSIS COUSIT COUSÎMES COUSÎTES COUSIRENT\n" +
            "Subjonctif présent : COUSE COUSES COUSIONS COUSIEZ COUSENT\n" +
            "Subjonctif imparfait : COUSISSE COUSISSES COUSÎT COUSISSIONS COUSISSIEZ COUSISSENT\n" +
            "Conditionnel présent : COUDRAIS COUDRAIT COUDRIONS COUDRIEZ COUDRAIENT\n" +
            "Impératif : COUDS COUSONS COUSEZ\n" +
            "Participe présent : COUSANT\n" +
            "Participe passé : COUSU COUSUS COUSUE COUSUES\n";

        return BuildAllConj("coudre", rawConjugation);
    }

    /// <summary>
    /// Model for moudre. MOULONS differs at index 3 (L against D), so MOU is stripped.
    /// </summary>
    private static VerbConjugation build98Conj()
    {
        var rawConjugation =
            "Infinitif : MOUDRE\n" +
            "Indicatif présent : MOUDS MOUD MOULONS MOULEZ MOULENT\n" +
            "Indicatif imparfait : MOULAIS MOULAIT MOULIONS MOULIEZ MOULAIENT\n" +
            "Indicatif futur simple : MOUDRAI MOUDRAS MOUDRA MOUDRONS MOUDREZ MOUDRONT\n" +
            "Indicatif passé simple : MOULUS MOULUT MOULÛMES MOULÛTES MOULURENT\n" +
            "Subjonctif présent : MOULE MOULES MOULIONS MOULIEZ MOULENT\n" +
            "Subjonctif imparfait : MOULUSSE MOULUSSES MOULÛT MOULUSSIONS MOULUSSIEZ MOULUSSENT\n" +
            "Conditionnel présent : MOUDRAIS MOUDRAIT MOUDRIONS MOUDRIEZ MOUDRAIENT\n" +
            "Impératif : MOUDS MOULONS MOULEZ\n" +
            "Participe présent : MOULANT\n" +
            "Participe passé : MOULU MOULUS MOULUE MOULUES\n";

        return BuildAllConj("moudre", rawConjugation);
    }

    /// <summary>
    /// Model for battre. BATS differs at index 3 (S against T), so BAT is stripped and BAT itself
    /// yields an empty ending.
    /// </summary>
    private static VerbConjugation build100Conj()
    {
        var rawConjugation =
            "Infinitif : BATTRE\n" +
            "Indicatif présent : BATS BAT BATTONS BATTEZ BATTENT\n" +
            "Indicatif imparfait : BATTAIS BATTAIT BATTIONS BATTIEZ BATTAIENT\n" +
            "Indicatif futur simple : BATTRAI BATTRAS BATTRA BATTRONS BATTREZ BATTRONT\n" +
            "Indicatif passé simple : BATTIS BATTIT BATTÎMES BATTÎTES BATTIRENT\n" +
            "Subjonctif présent : BATTE BATTES BATTIONS BATTIEZ BATTENT\n" +
            "Subjonctif imparfait : BATTISSE BATTISSES BATTÎT BATTISSIONS BATTISSIEZ BATTISSENT\n" +
            "Conditionnel présent : BATTRAIS BATTRAIT BATTRIONS BATTRIEZ BATTRAIENT\n" +
            "Impératif : BATS BATTONS BATTEZ\n" +
            "Participe présent : BATTANT\n" +
            "Participe passé : BATTU BATTUS BATTUE BATTUES\n";

        return BuildAllConj("battre", rawConjugation);
    }

    /// <summary>
    /// Model for mettre. METS cuts the prefix to 3 and MIS to 1, so only M is stripped; the past
    /// participle has three forms.
    /// </summary>
    private static VerbConjugation build101Conj()
    {
        var rawConjugation =
            "Infinitif : METTRE\n" +
            "Indicatif présent : METS MET METTONS METTEZ METTENT\n" +
            "Indicatif imparfait : METTAIS METTAIT METTIONS METTIEZ METTAIENT\n" +
            "Indicatif futur simple : METTRAI METTRAS METTRA METTRONS METTREZ METTRONT\n" +
            "Indicatif passé simple : MIS MIT MÎMES MÎTES MIRENT\n" +
            "Subjonctif présent : METTE METTES METTIONS METTIEZ METTENT\n" +
            "Subjonctif imparfait : MISSE MISSES MÎT MISSIONS MISSIEZ MISSENT\n" +
            "Conditionnel présent : METTRAIS METTRAIT METTRIONS METTRIEZ METTRAIENT\n" +
            "Impératif : METS METTONS METTEZ\n" +
            "Participe présent : METTANT\n" +
            "Participe passé : MIS MISE MISES\n";

        return BuildAllConj("mettre", rawConjugation);
    }

    /// <summary>
    /// Model for paraître. PARUS differs at index 3 (U against A), so PAR is stripped whatever
    /// TextTool.RemoveAccentuation does with the Î further along.
    /// </summary>
    private static VerbConjugation build102Conj()
    {
        var rawConjugation =
            "Infinitif : PARAÎTRE\n" +
            "Indicatif présent : PARAIS PARAÎT PARAISSONS PARAISSEZ PARAISSENT\n" +
            "Indicatif imparfait : PARAISSAIS PARAISSAIT PARAISSIONS PARAISSIEZ PARAISSAIENT\n" +
            "Indicatif futur simple : PARAÎTRAI PARAÎTRAS PARAÎTRA PARAÎTRONS PARAÎTREZ PARAÎTRONT\n" +
            "Indicatif passé simple : PARUS PARUT PARÛMES PARÛTES PARURENT\n" +
            "Subjonctif présent : PARAISSE PARAISSES PARAISSIONS PARAISSIEZ PARAISSENT\n" +
            "Subjonctif imparfait : PARUSSE PARUSSES PARÛT PARUSSIONS PARUSSIEZ PARUSSENT\n" +
            "Conditionnel présent : PARAÎTRAIS PARAÎTRAIT PARAÎTRIONS PARAÎTRIEZ PARAÎTRAIENT\n" +
            "Impératif : PARAIS PARAISSONS PARAISSEZ\n" +
            "Participe présent : PARAISSANT\n" +
            "Participe passé : PARU PARUS PARUE PARUES\n";

        return BuildAllConj("paraître", rawConjugation);
    }

    /// <summary>
    /// Model for naître. NAQUIS cuts the prefix to 2 and NÉ to 1, so only N is stripped.
    /// </summary>
    private static VerbConjugation build103Conj()
    {
        var rawConjugation =
            "Infinitif : NAÎTRE\n" +
            "Indicatif présent : NAIS NAÎT NAISSONS NAISSEZ NAISSENT\n" +
            "Indicatif imparfait : NAISSAIS NAISSAIT NAISSIONS NAISSIEZ NAISSAIENT\n" +
            "Indicatif futur simple : NAÎTRAI NAÎTRAS NAÎTRA NAÎTRONS NAÎTREZ NAÎTRONT\n" +
            "Indicatif passé simple : NAQUIS NAQUIT NAQUÎMES NAQUÎTES NAQUIRENT\n" +
            "Subjonctif présent : NAISSE NAISSES NAISSIONS NAISSIEZ NAISSENT\n" +
            "Subjonctif imparfait : NAQUISSE NAQUISSES NAQUÎT NAQUISSIONS NAQUISSIEZ NAQUISSENT\n" +
            "Conditionnel présent : NAÎTRAIS NAÎTRAIT NAÎTRIONS NAÎTRIEZ NAÎTRAIENT\n" +
            "Impératif : NAIS NAISSONS NAISSEZ\n" +
            "Participe présent : NAISSANT\n" +
            "Participe passé : NÉ NÉS NÉE NÉES\n";

        return BuildAllConj("naître", rawConjugation);
    }

    /// <summary>
    /// Model for paître, which has no passé simple and no imperfect subjunctive lines. Those lists
    /// stay empty, because each missing label leaves the current first line in place for the next
    /// check. The past participle has one form.
    /// </summary>
    private static VerbConjugation build104Conj()
    {
        var rawConjugation =
            "Infinitif : PAÎTRE\n" +
            "Indicatif présent : PAIS PAÎT PAISSONS PAISSEZ PAISSENT\n" +
            "Indicatif imparfait : PAISSAIS PAISSAIT PAISSIONS PAISSIEZ PAISSAIENT\n" +
            "Indicatif futur simple : PAÎTRAI PAÎTRAS PAÎTRA PAÎTRONS PAÎTREZ PAÎTRONT\n" +
            "Subjonctif présent : PAISSE PAISSES PAISSIONS PAISSIEZ PAISSENT\n" +
            "Conditionnel présent : PAÎTRAIS PAÎTRAIT PAÎTRIONS PAÎTRIEZ PAÎTRAIENT\n" +
            "Impératif : PAIS PAISSONS PAISSEZ\n" +
            "Participe présent : PAISSANT\n" +
            "Participe passé : PU\n";

        return BuildAllConj("paître", rawConjugation);
    }

    /// <summary>
    /// Model for croître. Several of its forms carry Î or Û, and every line has five or six forms.
    /// </summary>
    private static VerbConjugation build106Conj()
    {
        var rawConjugation =
            "Infinitif : CROÎTRE\n" +
            "Indicatif présent : CROÎS CROÎT CROISSONS CROISSEZ CROISSENT\n" +
            "Indicatif imparfait : CROISSAIS CROISSAIT CROISSIONS CROISSIEZ CROISSAIENT\n" +
            "Indicatif futur simple : CROÎTRAI CROÎTRAS CROÎTRA CROÎTRONS CROÎTREZ CROÎTRONT\n" +
            "Indicatif passé simple : CRÛS CRÛT CRÛMES CRÛTES CRÛRENT\n" +
            "Subjonctif présent : CROISSE CROISSES CROISSIONS CROISSIEZ CROISSENT\n" +
            "Subjonctif imparfait : CRÛSSE CRÛSSES CRÛT CRÛSSIONS CRÛSSIEZ CRÛSSENT\n" +
            "Conditionnel présent : CROÎTRAIS CROÎTRAIT CROÎTRIONS CROÎTRIEZ CROÎTRAIENT\n" +
            "Impératif : CROÎS CROISSONS CROISSEZ\n" +
            "Participe présent : CROISSANT\n" +
            "Participe passé : CRÛ CRUS CRUE CRUES\n";

        return BuildAllConj("croître", rawConjugation);
    }

    /// <summary>
    /// Model for accroître, shaped like croître but with ACCROIS, without a circumflex, as its
    /// first present form.
    /// </summary>
    private static VerbConjugation build107Conj()
    {
        var rawConjugation =
            "Infinitif : ACCROÎTRE\n" +
            "Indicatif présent : ACCROIS ACCROÎT ACCROISSONS ACCROISSEZ ACCROISSENT\n" +
            "Indicatif imparfait : ACCROISSAIS ACCROISSAIT ACCROISSIONS ACCROISSIEZ ACCROISSAIENT\n" +
            "Indicatif futur simple : ACCROÎTRAI ACCROÎTRAS ACCROÎTRA ACCROÎTRONS ACCROÎTREZ ACCROÎTRONT\n" +
            "Indicatif passé simple : ACCRUS ACCRUT ACCRÛMES ACCRÛTES ACCRURENT\n" +
            "Subjonctif présent : ACCROISSE ACCROISSES ACCROISSIONS ACCROISSIEZ ACCROISSENT\n" +
            "Subjonctif imparfait : ACCRUSSE ACCRUSSES ACCRÛT ACCRUSSIONS ACCRUSSIEZ ACCRUSSENT\n" +
            "Conditionnel présent : ACCROÎTRAIS ACCROÎTRAIT ACCROÎTRIONS ACCROÎTRIEZ ACCROÎTRAIENT\n" +
            "Impératif : ACCROIS ACCROISSONS ACCROISSEZ\n" +
            "Participe présent : ACCROISSANT\n" +
            "Participe passé : ACCRU ACCRUS ACCRUE ACCRUES\n";

        return BuildAllConj("accroître", rawConjugation);
    }

    /// <summary>
    /// Model for embatre, written with a single T throughout; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build108Conj()
    {
        var rawConjugation =
            "Infinitif : EMBATRE\n" +
            "Indicatif présent : EMBATS EMBAT EMBATONS EMBATEZ EMBATENT\n" +
            "Indicatif imparfait : EMBATAIS EMBATAIT EMBATIONS EMBATIEZ EMBATAIENT\n" +
            "Indicatif futur simple : EMBATRAI EMBATRAS EMBATRA EMBATRONS EMBATREZ EMBATRONT\n" +
            "Indicatif passé simple : EMBATIS EMBATIT EMBATÎMES EMBATÎTES EMBATIRENT\n" +
            "Subjonctif présent : EMBATE EMBATES EMBATIONS EMBATIEZ EMBATENT\n" +
            "Subjonctif imparfait : EMBATISSE EMBATISSES EMBATÎT EMBATISSIONS EMBATISSIEZ EMBATISSENT\n" +
            "Conditionnel présent : EMBATRAIS EMBATRAIT EMBATRIONS EMBATRIEZ EMBATRAIENT\n" +
            "Impératif : EMBATS EMBATONS EMBATEZ\n" +
            "Participe présent : EMBATANT\n" +
            "Participe passé : EMBATU EMBATUS EMBATUE EMBATUES\n";

        return BuildAllConj("embatre", rawConjugation);
    }

    /// <summary>
    /// Model for foutre. FOUS differs at index 3 (S against T), so FOU is stripped.
    /// </summary>
    private static VerbConjugation build109Conj()
    {
        var rawConjugation =
            "Infinitif : FOUTRE\n" +
            "Indicatif présent : FOUS FOUT FOUTONS FOUTEZ FOUTENT\n" +
            "Indicatif imparfait : FOUTAIS FOUTAIT FOUTIONS FOUTIEZ FOUTAIENT\n" +
            "Indicatif futur simple : FOUTRAI FOUTRAS FOUTRA FOUTRONS FOUTREZ FOUTRONT\n" +
            "Indicatif passé simple : FOUTIS FOUTIT FOUTÎMES FOUTÎTES FOUTIRENT\n" +
            "Subjonctif présent : FOUTE FOUTES FOUTIONS FOUTIEZ FOUTENT\n" +
            "Subjonctif imparfait : FOUTISSE FOUTISSES FOUTÎT FOUTISSIONS FOUTISSIEZ FOUTISSENT\n" +
            "Conditionnel présent : FOUTRAIS FOUTRAIT FOUTRIONS FOUTRIEZ FOUTRAIENT\n" +
            "Impératif : FOUS FOUTONS FOUTEZ\n" +
            "Participe présent : FOUTANT\n" +
            "Participe passé : FOUTU FOUTUS FOUTUE FOUTUES\n";

        return BuildAllConj("foutre", rawConjugation);
    }

    /// <summary>
    /// Model for entrebattre. Its four-form lines are copied without doubling, and its imperative
    /// has two forms.
    /// </summary>
    private static VerbConjugation build110Conj()
    {
        var rawConjugation =
            "Infinitif : ENTREBATTRE\n" +
            "Indicatif présent : ENTREBAT ENTREBATTONS ENTREBATTEZ ENTREBATTENT\n" +
            "Indicatif imparfait : ENTREBATTAIT ENTREBATTIONS ENTREBATTIEZ ENTREBATTAIENT\n" +
            "Indicatif futur simple : ENTREBATTRA ENTREBATTRONS ENTREBATTREZ ENTREBATTRONT\n" +
            "Indicatif passé simple : ENTREBATTIT ENTREBATTÎMES ENTREBATTÎTES ENTREBATTIRENT\n" +
            "Subjonctif présent : ENTREBATTE ENTREBATTIONS ENTREBATTIEZ ENTREBATTENT\n" +
            "Subjonctif imparfait : ENTREBATTÎT ENTREBATTISSIONS ENTREBATTISSIEZ ENTREBATTISSENT\n" +
            "Conditionnel présent : ENTREBATTRAIT ENTREBATTRIONS ENTREBATTRIEZ ENTREBATTRAIENT\n" +
            "Impératif : ENTREBATTONS ENTREBATTEZ\n" +
            "Participe présent : ENTREBATTANT\n" +
            "Participe passé : ENTREBATTU ENTREBATTUS ENTREBATTUE ENTREBATTUES\n";

        return BuildAllConj("entrebattre", rawConjugation);
    }

    /// <summary>
    /// Model for entredétruire, with four-form lines like entrebattre.
    /// </summary>
    private static VerbConjugation build111Conj()
    {
        var rawConjugation =
            "Infinitif : ENTREDÉTRUIRE\n" +
            "Indicatif présent : ENTREDÉTRUIT ENTREDÉTRUISONS ENTREDÉTRUISEZ ENTREDÉTRUISENT\n" +
            "Indicatif imparfait : ENTREDÉTRUISAIT ENTREDÉTRUISIONS ENTREDÉTRUISIEZ ENTREDÉTRUISAIENT\n" +
            "Indicatif futur simple : ENTREDÉTRUIRA ENTREDÉTRUIRONS ENTREDÉTRUIREZ ENTREDÉTRUIRONT\n" +
            "Indicatif passé simple : ENTREDÉTRUISIT ENTREDÉTRUISÎMES ENTREDÉTRUISÎTES ENTREDÉTRUISIRENT\n" +
            "Subjonctif présent : ENTREDÉTRUISE ENTREDÉTRUISIONS ENTREDÉTRUISIEZ ENTREDÉTRUISENT\n" +
            "Subjonctif imparfait : ENTREDÉTRUISÎT ENTREDÉTRUISISSIONS ENTREDÉTRUISISSIEZ ENTREDÉTRUISISSENT\n" +
            "Conditionnel présent : ENTREDÉTRUIRAIT ENTREDÉTRUIRIONS ENTREDÉTRUIRIEZ ENTREDÉTRUIRAIENT\n" +
            "Impératif : ENTREDÉTRUISONS ENTREDÉTRUISEZ\n" +
            "Participe présent : ENTREDÉTRUISANT\n" +
            "Participe passé : ENTREDÉTRUIT ENTREDÉTRUITS ENTREDÉTRUITE ENTREDÉTRUITES\n";

        return BuildAllConj("entredétruire", rawConjugation);
    }

    /// <summary>
    /// Model for entrenuire, with four-form lines and a single-form past participle.
    /// </summary>
    private static VerbConjugation build112Conj()
    {
        var rawConjugation =
            "Infinitif : ENTRENUIRE\n" +
            "Indicatif présent : ENTRENUIT ENTRENUISONS ENTRENUISEZ ENTRENUISENT\n" +
            "Indicatif imparfait : ENTRENUISAIT ENTRENUISIONS ENTRENUISIEZ ENTRENUISAIENT\n" +
            "Indicatif futur simple : ENTRENUIRA ENTRENUIRONS ENTRENUIREZ ENTRENUIRONT\n" +
            "Indicatif passé simple : ENTRENUISIT ENTRENUISÎMES ENTRENUISÎTES ENTRENUISIRENT\n" +
            "Subjonctif présent : ENTRENUISE ENTRENUISIONS ENTRENUISIEZ ENTRENUISENT\n" +
            "Subjonctif imparfait : ENTRENUISÎT ENTRENUISISSIONS ENTRENUISISSIEZ ENTRENUISISSENT\n" +
            "Conditionnel présent : ENTRENUIRAIT ENTRENUIRIONS ENTRENUIRIEZ ENTRENUIRAIENT\n" +
            "Impératif : ENTRENUISONS ENTRENUISEZ\n" +
            "Participe présent : ENTRENUISANT\n" +
            "Participe passé : ENTRENUI\n";

        return BuildAllConj("entrenuire", rawConjugation);
    }

    /// <summary>
    /// Model for entrehaïr. Most tenses have four-form lines, but the imperative has three forms;
    /// all are copied in order.
    /// </summary>
    private static VerbConjugation build113Conj()
    {
        var rawConjugation =
            "Infinitif : ENTREHAÏR\n" +
            "Indicatif présent : ENTREHAIT ENTREHAÏSSONS ENTREHAÏSSEZ ENTREHAÏSSENT\n" +
            "Indicatif imparfait : ENTREHAÏSSAIT ENTREHAÏSSIONS ENTREHAÏSSIEZ ENTREHAÏSSAIENT\n" +
            "Indicatif futur simple : ENTREHAÏRA ENTREHAÏRONS ENTREHAÏREZ ENTREHAÏRONT\n" +
            "Indicatif passé simple : ENTREHAÏT ENTREHAÏMES ENTREHAÏTES ENTREHAÏRENT\n" +
            "Subjonctif présent : ENTREHAÏSSE ENTREHAÏSSIONS ENTREHAÏSSIEZ ENTREHAÏSSENT\n" +
            "Subjonctif imparfait : ENTREHAÏT ENTREHAÏSSIONS ENTREHAÏSSIEZ ENTREHAÏSSENT\n" +
            "Conditionnel présent : ENTREHAÏRAIT ENTREHAÏRIONS ENTREHAÏRIEZ ENTREHAÏRAIENT\n" +
            "Impératif : ENTREHAIS ENTREHAÏSSONS ENTREHAÏSSEZ\n" +
            "Participe présent : ENTREHAÏSSANT\n" +
            "Participe passé : ENTREHAÏ ENTREHAÏS ENTREHAÏE ENTREHAÏES\n";

        return BuildAllConj("entrehaïr", rawConjugation);
    }

    /// <summary>
    /// Model for rompre. ROMPS differs at index 4, so ROMP is stripped and ROMPT yields the ending
    /// T.
    /// </summary>
    private static VerbConjugation build120Conj()
    {
        var rawConjugation =
            "Infinitif : ROMPRE\n" +
            "Indicatif présent : ROMPS ROMPT ROMPONS ROMPEZ ROMPENT\n" +
            "Indicatif imparfait : ROMPAIS ROMPAIT ROMPIONS ROMPIEZ ROMPAIENT\n" +
            "Indicatif futur simple : ROMPRAI ROMPRAS ROMPRA ROMPRONS ROMPREZ ROMPRONT\n" +
            "Indicatif passé simple : ROMPIS ROMPIT ROMPÎMES ROMPÎTES ROMPIRENT\n" +
            "Subjonctif présent : ROMPE ROMPES ROMPIONS ROMPIEZ ROMPENT\n" +
            "Subjonctif imparfait : ROMPISSE ROMPISSES ROMPÎT ROMPISSIONS ROMPISSIEZ ROMPISSENT\n" +
            "Conditionnel présent : ROMPRAIS ROMPRAIT ROMPRIONS ROMPRIEZ ROMPRAIENT\n" +
            "Impératif : ROMPS ROMPONS ROMPEZ\n" +
            "Participe présent : ROMPANT\n" +
            "Participe passé : ROMPU ROMPUS ROMPUE ROMPUES\n";

        return BuildAllConj("rompre", rawConjugation);
    }

    /// <summary>
    /// Model for traire, which has no passé simple and no imperfect subjunctive lines, so those
    /// lists stay empty.
    /// </summary>
    private static VerbConjugation build121Conj()
    {
        var rawConjugation =
            "Infinitif : TRAIRE\n" +
            "Indicatif présent : TRAIS TRAIT TRAYONS TRAYEZ TRAIENT\n" +
            "Indicatif imparfait : TRAYAIS TRAYAIT TRAYIONS TRAYIEZ TRAYAIENT\n" +
            "Indicatif futur simple : TRAIRAI TRAIRAS TRAIRA TRAIRONS TRAIREZ TRAIRONT\n" +
            "Subjonctif présent : TRAIE TRAIES TRAYIONS TRAYIEZ TRAIENT\n" +
            "Conditionnel présent : TRAIRAIS TRAIRAIT TRAIRIONS TRAIRIEZ TRAIRAIENT\n" +
            "Impératif : TRAIS TRAYONS TRAYEZ\n" +
            "Participe présent : TRAYANT\n" +
            "Participe passé : TRAIT TRAITS TRAITE TRAITES\n";

        return BuildAllConj("traire", rawConjugation);
    }

    private static VerbConjugation build122Conj()
    {
        // Model for faire. FAIS cuts the prefix to 3 and FONT to 1, so only F is stripped. The
        // present and imperative use FAITES where most models have an EZ form.
        var rawConjugation =
            "Infinitif : FAIRE\n" +
            "Indicatif présent : FAIS FAIT FAISONS FAITES FONT\n" +
            "Indicatif imparfait : FAISAIS FAISAIT FAISIONS FAISIEZ FAISAIENT\n" +
            "Indicatif futur simple : FERAI FERAS FERA FERONS FEREZ FERONT\n" +
            "Indicatif passé simple : FIS FIT FÎMES FÎTES FIRENT\n" +
            "Subjonctif présent : FASSE FASSES FASSIONS FASSIEZ FASSENT\n" +
            "Subjonctif imparfait : FISSE FISSES FÎT FISSIONS FISSIEZ FISSENT\n" +
            "Conditionnel présent : FERAIS FERAIT FERIONS FERIEZ FERAIENT\n" +
            "Impératif : FAIS FAISONS FAITES\n" +
            "Participe présent : FAISANT\n" +
            "Participe passé : FAIT FAITS FAITE FAITES\n";

        return BuildAllConj("faire", rawConjugation);
    }

    private static VerbConjugation build123Conj()
    {
        // Model for taire. TAIS cuts the prefix to 3 and TUS to 1, so only T is stripped.
        var rawConjugation =
            "Infinitif : TAIRE\n" +
            "Indicatif présent : TAIS TAIT TAISONS TAISEZ TAISENT\n" +
            "Indicatif imparfait : TAISAIS TAISAIT TAISIONS TAISIEZ TAISAIENT\n" +
            "Indicatif futur simple : TAIRAI TAIRAS TAIRA TAIRONS TAIREZ TAIRONT\n" +
            "Indicatif passé simple : TUS TUT TÛMES TÛTES TURENT\n" +
            "Subjonctif présent : TAISE TAISES TAISIONS TAISIEZ TAISENT\n" +
            "Subjonctif imparfait : TUSSE TUSSES TÛT TUSSIONS TUSSIEZ TUSSENT\n" +
            "Conditionnel présent : TAIRAIS TAIRAIT TAIRIONS TAIRIEZ TAIRAIENT\n" +
            "Impératif : TAIS TAISONS TAISEZ\n" +
            "Participe présent : TAISANT\n" +
            "Participe passé : TU TUS TUE TUES\n";

        return BuildAllConj("taire", rawConjugation);
    }

    /// <summary>
    /// Model for croire. CROIS gives 4, CROYONS 3 and CRUS 2, so CR is stripped.
    /// </summary>
    private static VerbConjugation build124Conj()
    {
        var rawConjugation =
            "Infinitif : CROIRE\n" +
            "Indicatif présent : CROIS CROIT CROYONS CROYEZ CROIENT\n" +
            "Indicatif imparfait : CROYAIS CROYAIT CROYIONS CROYIEZ CROYAIENT\n" +
            "Indicatif futur simple : CROIRAI CROIRAS CROIRA CROIRONS CROIREZ CROIRONT\n" +
            "Indicatif passé simple : CRUS CRUT CRÛMES CRÛTES CRURENT\n" +
            "Subjonctif présent : CROIE CROIES CROYIONS CROYIEZ CROIENT\n" +
            "Subjonctif imparfait : CRUSSE CRUSSES CRÛT CRUSSIONS CRUSSIEZ CRUSSENT\n" +
            "Conditionnel présent : CROIRAIS CROIRAIT CROIRIONS CROIRIEZ CROIRAIENT\n" +
            "Impératif : CROIS CROYONS CROYEZ\n" +
            "Participe présent : CROYANT\n" +
            "Participe passé : CRU CRUS CRUE CRUES\n";

        return BuildAllConj("croire", rawConjugation);
    }

    /// <summary>
    /// Model for boire. BUVONS differs at index 1, so only B is stripped.
    /// </summary>
    private static VerbConjugation build125Conj()
    {
        var rawConjugation =
            "Infinitif : BOIRE\n" +
            "Indicatif présent : BOIS BOIT BUVONS BUVEZ BOIVENT\n" +
            "Indicatif imparfait : BUVAIS BUVAIT BUVIONS BUVIEZ BUVAIENT\n" +
            "Indicatif futur simple : BOIRAI BOIRAS BOIRA BOIRONS BOIREZ BOIRONT\n" +
            "Indicatif passé simple : BUS BUT BÛMES BÛTES BURENT\n" +
            "Subjonctif présent : BOIVE BOIVES BUVIONS BUVIEZ BOIVENT\n" +
            "Subjonctif imparfait : BUSSE BUSSES BÛT BUSSIONS BUSSIEZ BUSSENT\n" +
            "Conditionnel présent : BOIRAIS BOIRAIT BOIRIONS BOIRIEZ BOIRAIENT\n" +
            "Impératif : BOIS BUVONS BUVEZ\n" +
            "Participe présent : BUVANT\n" +
            "Participe passé : BU BUS BUE BUES\n";

        return BuildAllConj("boire", rawConjugation);
    }

    /// <summary>
    /// Model for lire. LIS cuts the prefix to 2 and LUS to 1, so only L is stripped.
    /// </summary>
    private static VerbConjugation build126Conj()
    {
        var rawConjugation =
            "Infinitif : LIRE\n" +
            "Indicatif présent : LIS LIT LISONS LISEZ LISENT\n" +
            "Indicatif imparfait : LISAIS LISAIT LISIONS LISIEZ LISAIENT\n" +
            "Indicatif futur simple : LIRAI LIRAS LIRA LIRONS LIREZ LIRONT\n" +
            "Indicatif passé simple : LUS LUT LÛMES LÛTES LURENT\n" +
            "Subjonctif présent : LISE LISES LISIONS LISIEZ LISENT\n" +
            "Subjonctif imparfait : LUSSE LUSSES LÛT LUSSIONS LUSSIEZ LUSSENT\n" +
            "Conditionnel présent : LIRAIS LIRAIT LIRIONS LIRIEZ LIRAIENT\n" +
            "Impératif : LIS LISONS LISEZ\n" +
            "Participe présent : LISANT\n" +
            "Participe passé : LU LUS LUE LUES\n";

        return BuildAllConj("lire", rawConjugation);
    }

    /// <summary>
    /// Model for dire, with DITES in the present indicative and imperative where most models have
    /// an EZ form; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build127Conj()
    {
        var rawConjugation =
            "Infinitif : DIRE\n" +
            "Indicatif présent : DIS DIT DISONS DITES DISENT\n" +
            "Indicatif imparfait : DISAIS DISAIT DISIONS DISIEZ DISAIENT\n" +
            "Indicatif futur simple : DIRAI DIRAS DIRA DIRONS DIREZ DIRONT\n" +
            "Indicatif passé simple : DIS DIT DÎMES DÎTES DIRENT\n" +
            "Subjonctif présent : DISE DISES DISIONS DISIEZ DISENT\n" +
            "Subjonctif imparfait : DISSE DISSES DÎT DISSIONS DISSIEZ DISSENT\n" +
            "Conditionnel présent : DIRAIS DIRAIT DIRIONS DIRIEZ DIRAIENT\n" +
            "Impératif : DIS DISONS DITES\n" +
            "Participe présent : DISANT\n" +
            "Participe passé : DIT DITS DITE DITES\n";

        return BuildAllConj("dire", rawConjugation);
    }

    /// <summary>
    /// Model for prédire, which uses PRÉDISEZ where dire uses DITES.
    /// </summary>
    private static VerbConjugation build128Conj()
    {
        var rawConjugation =
            "Infinitif : PRÉDIRE\n" +
            "Indicatif présent : PRÉDIS PRÉDIT PRÉDISONS PRÉDISEZ PRÉDISENT\n" +
            "Indicatif imparfait : PRÉDISAIS PRÉDISAIT PRÉDISIONS PRÉDISIEZ PRÉDISAIENT\n" +
            "Indicatif futur simple : PRÉDIRAI PRÉDIRAS PRÉDIRA PRÉDIRONS PRÉDIREZ PRÉDIRONT\n" +
            "Indicatif passé simple : PRÉDIS PRÉDIT PRÉDÎMES PRÉDÎTES PRÉDIRENT\n" +
            "Subjonctif présent : PRÉDISE PRÉDISES PRÉDISIONS PRÉDISIEZ PRÉDISENT\n" +
            "Subjonctif imparfait : PRÉDISSE PRÉDISSES PRÉDÎT PRÉDISSIONS PRÉDISSIEZ PRÉDISSENT\n" +
            "Conditionnel présent : PRÉDIRAIS PRÉDIRAIT PRÉDIRIONS PRÉDIRIEZ PRÉDIRAIENT\n" +
            "Impératif : PRÉDIS PRÉDISONS PRÉDISEZ\n" +
            "Participe présent : PRÉDISANT\n" +
            "Participe passé : PRÉDIT PRÉDITS PRÉDITE PRÉDITES\n";

        return BuildAllConj("prédire", rawConjugation);
    }

    /// <summary>
    /// Model for rire, with a single-form past participle.
    /// </summary>
    private static VerbConjugation build129Conj()
    {
        var rawConjugation =
            "Infinitif : RIRE\n" +
            "Indicatif présent : RIS RIT RIONS RIEZ RIENT\n" +
            "Indicatif imparfait : RIAIS RIAIT RIIONS RIIEZ RIAIENT\n" +
            "Indicatif futur simple : RIRAI RIRAS RIRA RIRONS RIREZ RIRONT\n" +
            "Indicatif passé simple : RIS RIT RÎMES RÎTES RIRENT\n" +
            "Subjonctif présent : RIE RIES RIIONS RIIEZ RIENT\n" +
            "Subjonctif imparfait : RISSE RISSES RÎT RISSIONS RISSIEZ RISSENT\n" +
            "Conditionnel présent : RIRAIS RIRAIT RIRIONS RIRIEZ RIRAIENT\n" +
            "Impératif : RIS RIONS RIEZ\n" +
            "Participe présent : RIANT\n" +
            "Participe passé : RI\n";

        return BuildAllConj("rire", rawConjugation);
    }

    /// <summary>
    /// Model for écrire; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build130Conj()
    {
        var rawConjugation =
            "Infinitif : ÉCRIRE\n" +
            "Indicatif présent : ÉCRIS ÉCRIT ÉCRIVONS ÉCRIVEZ ÉCRIVENT\n" +
            "Indicatif imparfait : ÉCRIVAIS ÉCRIVAIT ÉCRIVIONS ÉCRIVIEZ ÉCRIVAIENT\n" +
            "Indicatif futur simple : ÉCRIRAI ÉCRIRAS ÉCRIRA ÉCRIRONS ÉCRIREZ ÉCRIRONT\n" +
            "Indicatif passé simple : ÉCRIVIS ÉCRIVIT ÉCRIVÎMES ÉCRIVÎTES ÉCRIVIRENT\n" +
            "Subjonctif présent : ÉCRIVE ÉCRIVES ÉCRIVIONS ÉCRIVIEZ ÉCRIVENT\n" +
            "Subjonctif imparfait : ÉCRIVISSE ÉCRIVISSES ÉCRIVÎT ÉCRIVISSIONS ÉCRIVISSIEZ ÉCRIVISSENT\n" +
            "Conditionnel présent : ÉCRIRAIS ÉCRIRAIT ÉCRIRIONS ÉCRIRIEZ ÉCRIRAIENT\n" +
            "Impératif : ÉCRIS ÉCRIVONS ÉCRIVEZ\n" +
            "Participe présent : ÉCRIVANT\n" +
            "Participe passé : ÉCRIT ÉCRITS ÉCRITE ÉCRITES\n";

        return BuildAllConj("écrire", rawConjugation);
    }

    /// <summary>
    /// Model for bruire. Its present indicative has two forms, which BuildAllConj copies as two
    /// slots without doubling. There is no imperfect subjunctive line, and the past participle has
    /// two forms.
    /// </summary>
    private static VerbConjugation build131Conj()
    {
        var rawConjugation =
            "Infinitif : BRUIRE\n" +
            "Indicatif présent : BRUIS BRUIT\n" +
            "Indicatif imparfait : BRUYAIS BRUYAIT BRUYIONS BRUYIEZ BRUYAIENT\n" +
            "Indicatif futur simple : BRUIRAI BRUIRAS BRUIRA BRUIRONS BRUIREZ BRUIRONT\n" +
            "Indicatif passé simple : BRUIS BRUIT BRUÎMES BRUÎTES BRUIRENT\n" +
            "Subjonctif présent : BRUISSE BRUISSES BRUISSIONS BRUISSIEZ BRUISSENT\n" +
            "Conditionnel présent : BRUIRAIS BRUIRAIT BRUIRIONS BRUIRIEZ BRUIRAIENT\n" +
            "Impératif : BRUIS BRUISSONS BRUISSEZ\n" +
            "Participe présent : BRUISSANT\n" +
            "Participe passé : BRUI BRUIT\n";

        return BuildAllConj("bruire", rawConjugation);
    }

    /// <summary>
    /// Model for circoncire, with a three-form past participle.
    /// </summary>
    private static VerbConjugation build132Conj()
    {
        var rawConjugation =
            "Infinitif : CIRCONCIRE\n" +
            "Indicatif présent : CIRCONCIS CIRCONCIT CIRCONCISONS CIRCONCISEZ CIRCONCISENT\n" +
            "Indicatif imparfait : CIRCONCISAIS CIRCONCISAIT CIRCONCISIONS CIRCONCISIEZ CIRCONCISAIENT\n" +
            "Indicatif futur simple : CIRCONCIRAI CIRCONCIRAS CIRCONCIRA CIRCONCIRONS CIRCONCIREZ CIRCONCIRONT\n" +
            "Indicatif passé simple : CIRCONCIS CIRCONCIT CIRCONCÎMES CIRCONCÎTES CIRCONCIRENT\n" +
            "Subjonctif présent : CIRCONCISE CIRCONCISES CIRCONCISIONS CIRCONCISIEZ CIRCONCISENT\n" +
            "Subjonctif imparfait : CIRCONCISSE CIRCONCISSES CIRCONCÎT CIRCONCISSIONS CIRCONCISSIEZ CIRCONCISSENT\n" +
            "Conditionnel présent : CIRCONCIRAIS CIRCONCIRAIT CIRCONCIRIONS CIRCONCIRIEZ CIRCONCIRAIENT\n" +
            "Impératif : CIRCONCIS CIRCONCISONS CIRCONCISEZ\n" +
            "Participe présent : CIRCONCISANT\n" +
            "Participe passé : CIRCONCIS CIRCONCISE CIRCONCISES\n";

        return BuildAllConj("circoncire", rawConjugation);
    }

    /// <summary>
    /// Model for suffire, with a single-form past participle.
    /// </summary>
    private static VerbConjugation build133Conj()
    {
        var rawConjugation =
            "Infinitif : SUFFIRE\n" +
            "Indicatif présent : SUFFIS SUFFIT SUFFISONS SUFFISEZ SUFFISENT\n" +
            "Indicatif imparfait : SUFFISAIS SUFFISAIT SUFFISIONS SUFFISIEZ SUFFISAIENT\n" +
            "Indicatif futur simple : SUFFIRAI SUFFIRAS SUFFIRA SUFFIRONS SUFFIREZ SUFFIRONT\n" +
            "Indicatif passé simple : SUFFIS SUFFIT SUFFÎMES SUFFÎTES SUFFIRENT\n" +
            "Subjonctif présent : SUFFISE SUFFISES SUFFISIONS SUFFISIEZ SUFFISENT\n" +
            "Subjonctif imparfait : SUFFISSE SUFFISSES SUFFÎT SUFFISSIONS SUFFISSIEZ SUFFISSENT\n" +
            "Conditionnel présent : SUFFIRAIS SUFFIRAIT SUFFIRIONS SUFFIRIEZ SUFFIRAIENT\n" +
            "Impératif : SUFFIS SUFFISONS SUFFISEZ\n" +
            "Participe présent : SUFFISANT\n" +
            "Participe passé : SUFFI\n";

        return BuildAllConj("suffire", rawConjugation);
    }

    /// <summary>
    /// Model for frire, the sparsest model with ordinary labels. It has an infinitive, a two-form
    /// present, a six-form future, a five-form conditional widened to six, a one-form imperative
    /// and a four-form past participle. FRIS differs at index 3, so FRI is stripped and the
    /// imperative ending is S.
    /// </summary>
    private static VerbConjugation build134Conj()
    {
        var rawConjugation =
            "Infinitif : FRIRE\n" +
            "Indicatif présent : FRIS FRIT\n" +
            "Indicatif futur simple : FRIRAI FRIRAS FRIRA FRIRONS FRIREZ FRIRONT\n" +
            "Conditionnel présent : FRIRAIS FRIRAIT FRIRIONS FRIRIEZ FRIRAIENT\n" +
            "Impératif : FRIS\n" +
            "Participe passé : FRIT FRITS FRITE FRITES\n";

        return BuildAllConj("frire", rawConjugation);
    }

    /// <summary>
    /// Model for conduire; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build135Conj()
    {
        var rawConjugation =
            "Infinitif : CONDUIRE\n" +
            "Indicatif présent : CONDUIS CONDUIT CONDUISONS CONDUISEZ CONDUISENT\n" +
            "Indicatif imparfait : CONDUISAIS CONDUISAIT CONDUISIONS CONDUISIEZ CONDUISAIENT\n" +
            "Indicatif futur simple : CONDUIRAI CONDUIRAS CONDUIRA CONDUIRONS CONDUIREZ CONDUIRONT\n" +
            "Indicatif passé simple : CONDUISIS CONDUISIT CONDUISÎMES CONDUISÎTES CONDUISIRENT\n" +
            "Subjonctif présent : CONDUISE CONDUISES CONDUISIONS CONDUISIEZ CONDUISENT\n" +
            "Subjonctif imparfait : CONDUISISSE CONDUISISSES CONDUISÎT CONDUISISSIONS CONDUISISSIEZ CONDUISISSENT\n" +
            "Conditionnel présent : CONDUIRAIS CONDUIRAIT CONDUIRIONS CONDUIRIEZ CONDUIRAIENT\n" +
            "Impératif : CONDUIS CONDUISONS CONDUISEZ\n" +
            "Participe présent : CONDUISANT\n" +
            "Participe passé : CONDUIT CONDUITS CONDUITE CONDUITES\n";

        return BuildAllConj("conduire", rawConjugation);
    }

    /// <summary>
    /// Model for nuire, with a single-form past participle.
    /// </summary>
    private static VerbConjugation build136Conj()
    {
        var rawConjugation =
            "Infinitif : NUIRE\n" +
            "Indicatif présent : NUIS NUIT NUISONS NUISEZ NUISENT\n" +
            "Indicatif imparfait : NUISAIS NUISAIT NUISIONS NUISIEZ NUISAIENT\n" +
            "Indicatif futur simple : NUIRAI NUIRAS NUIRA NUIRONS NUIREZ NUIRONT\n" +
            "Indicatif passé simple : NUISIS NUISIT NUISÎMES NUISÎTES NUISIRENT\n" +
            "Subjonctif présent : NUISE NUISES NUISIONS NUISIEZ NUISENT\n" +
            "Subjonctif imparfait : NUISISSE NUISISSES NUISÎT NUISISSIONS NUISISSIEZ NUISISSENT\n" +
            "Conditionnel présent : NUIRAIS NUIRAIT NUIRIONS NUIRIEZ NUIRAIENT\n" +
            "Impératif : NUIS NUISONS NUISEZ\n" +
            "Participe présent : NUISANT\n" +
            "Participe passé : NUI\n";

        return BuildAllConj("nuire", rawConjugation);
    }

    /// <summary>
    /// Model for luire, whose ten-form passé simple holds two runs. BuildAllConj arranges it as
    /// LUIS, LUIT, LUIS, LUÎMES, LUÎTES, LUIRENT, LUISIS, LUISIT, LUISIS, LUISÎMES, LUISÎTES,
    /// LUISIRENT.
    /// </summary>
    private static VerbConjugation build137Conj()
    {
        var rawConjugation =
            "Infinitif : LUIRE\n" +
            "Indicatif présent : LUIS LUIT LUISONS LUISEZ LUISENT\n" +
            "Indicatif imparfait : LUISAIS LUISAIT LUISIONS LUISIEZ LUISAIENT\n" +
            "Indicatif futur simple : LUIRAI LUIRAS LUIRA LUIRONS LUIREZ LUIRONT\n" +
            "Indicatif passé simple : LUIS LUIT LUÎMES LUÎTES LUIRENT LUISIS LUISIT LUISÎMES LUISÎTES LUISIRENT\n" +
            "Subjonctif présent : LUISE LUISES LUISIONS LUISIEZ LUISENT\n" +
            "Subjonctif imparfait : LUISISSE LUISISSES LUISÎT LUISISSIONS LUISISSIEZ LUISISSENT\n" +
            "Conditionnel présent : LUIRAIS LUIRAIT LUIRIONS LUIRIEZ LUIRAIENT\n" +
            "Impératif : LUIS LUISONS LUISEZ\n" +
            "Participe présent : LUISANT\n" +
            "Participe passé : LUI\n";

        return BuildAllConj("luire", rawConjugation);
    }

    /// <summary>
    /// Model for maudire, with ISS forms in the present and imperfect.
    /// </summary>
    private static VerbConjugation build138Conj()
    {
        var rawConjugation =
            "Infinitif : MAUDIRE\n" +
            "Indicatif présent : MAUDIS MAUDIT MAUDISSONS MAUDISSEZ MAUDISSENT\n" +
            "Indicatif imparfait : MAUDISSAIS MAUDISSAIT MAUDISSIONS MAUDISSIEZ MAUDISSAIENT\n" +
            "Indicatif futur simple : MAUDIRAI MAUDIRAS MAUDIRA MAUDIRONS MAUDIREZ MAUDIRONT\n" +
            "Indicatif passé simple : MAUDIS MAUDIT MAUDÎMES MAUDÎTES MAUDIRENT\n" +
            "Subjonctif présent : MAUDISSE MAUDISSES MAUDISSIONS MAUDISSIEZ MAUDISSENT\n" +
            "Subjonctif imparfait : MAUDISSE MAUDISSES MAUDÎT MAUDISSIONS MAUDISSIEZ MAUDISSENT\n" +
            "Conditionnel présent : MAUDIRAIS MAUDIRAIT MAUDIRIONS MAUDIRIEZ MAUDIRAIENT\n" +
            "Impératif : MAUDIS MAUDISSONS MAUDISSEZ\n" +
            "Participe présent : MAUDISSANT\n" +
            "Participe passé : MAUDIT MAUDITS MAUDITE MAUDITES\n";

        return BuildAllConj("maudire", rawConjugation);
    }

    /// <summary>
    /// Model for complaire, with a single-form past participle.
    /// </summary>
    private static VerbConjugation build139Conj()
    {
        var rawConjugation =
            "Infinitif : COMPLAIRE\n" +
            "Indicatif présent : COMPLAIS COMPLAÎT COMPLAISONS COMPLAISEZ COMPLAISENT\n" +
            "Indicatif imparfait : COMPLAISAIS COMPLAISAIT COMPLAISIONS COMPLAISIEZ COMPLAISAIENT\n" +
            "Indicatif futur simple : COMPLAIRAI COMPLAIRAS COMPLAIRA COMPLAIRONS COMPLAIREZ COMPLAIRONT\n" +
            "Indicatif passé simple : COMPLUS COMPLUT COMPLÛMES COMPLÛTES COMPLURENT\n" +
            "Subjonctif présent : COMPLAISE COMPLAISES COMPLAISIONS COMPLAISIEZ COMPLAISENT\n" +
            "Subjonctif imparfait : COMPLUSSE COMPLUSSES COMPLÛT COMPLUSSIONS COMPLUSSIEZ COMPLUSSENT\n" +
            "Conditionnel présent : COMPLAIRAIS COMPLAIRAIT COMPLAIRIONS COMPLAIRIEZ COMPLAIRAIENT\n" +
            "Impératif : COMPLAIS COMPLAISONS COMPLAISEZ\n" +
            "Participe présent : COMPLAISANT\n" +
            "Participe passé : COMPLU\n";

        return BuildAllConj("complaire", rawConjugation);
    }

    /// <summary>
    /// Model for vaincre. VAINCS keeps the prefix at 5, and VAINQUONS differs at index 4 (Q against
    /// C), so VAIN is stripped.
    /// </summary>
    private static VerbConjugation build140Conj()
    {
        var rawConjugation =
            "Infinitif : VAINCRE\n" +
            "Indicatif présent : VAINCS VAINC VAINQUONS VAINQUEZ VAINQUENT\n" +
            "Indicatif imparfait : VAINQUAIS VAINQUAIT VAINQUIONS VAINQUIEZ VAINQUAIENT\n" +
            "Indicatif futur simple : VAINCRAI VAINCRAS VAINCRA VAINCRONS VAINCREZ VAINCRONT\n" +
            "Indicatif passé simple : VAINQUIS VAINQUIT VAINQUÎMES VAINQUÎTES VAINQUIRENT\n" +
            "Subjonctif présent : VAINQUE VAINQUES VAINQUIONS VAINQUIEZ VAINQUENT\n" +
            "Subjonctif imparfait : VAINQUISSE VAINQUISSES VAINQUÎT VAINQUISSIONS VAINQUISSIEZ VAINQUISSENT\n" +
            "Conditionnel présent : VAINCRAIS VAINCRAIT VAINCRIONS VAINCRIEZ VAINCRAIENT\n" +
            "Impératif : VAINCS VAINQUONS VAINQUEZ\n" +
            "Participe présent : VAINQUANT\n" +
            "Participe passé : VAINCU VAINCUS VAINCUE VAINCUES\n";

        return BuildAllConj("vaincre", rawConjugation);
    }

    /// <summary>
    /// Model for clore, with a three-form past participle.
    /// </summary>
    private static VerbConjugation build141Conj()
    {
        var rawConjugation =
            "Infinitif : CLORE\n" +
            "Indicatif présent : CLOS CLÔT CLOSONS CLOSEZ CLOSENT\n" +
            "Indicatif imparfait : CLOSAIS CLOSAIT CLOSIONS CLOSIEZ CLOSAIENT\n" +
            "Indicatif futur simple : CLORAI CLORAS CLORA CLORONS CLOREZ CLORONT\n" +
            "Indicatif passé simple : CLOSIS CLOSIT CLOSÎMES CLOSÎTES CLOSIRENT\n" +
            "Subjonctif présent : CLOSE CLOSES CLOSIONS CLOSIEZ CLOSENT\n" +
            "Subjonctif imparfait : CLOSISSE CLOSISSES CLOSÎT CLOSISSIONS CLOSISSIEZ CLOSISSENT\n" +
            "Conditionnel présent : CLORAIS CLORAIT CLORIONS CLORIEZ CLORAIENT\n" +
            "Impératif : CLOS CLOSONS CLOSEZ\n" +
            "Participe présent : CLOSANT\n" +
            "Participe passé : CLOS CLOSE CLOSES\n";

        return BuildAllConj("clore", rawConjugation);
    }

    /// <summary>
    /// Model for conclure; every line has five or six forms.
    /// </summary>
    private static VerbConjugation build143Conj()
    {
        var rawConjugation =
            "Infinitif : CONCLURE\n" +
            "Indicatif présent : CONCLUS CONCLUT CONCLUONS CONCLUEZ CONCLUENT\n" +
            "Indicatif imparfait : CONCLUAIS CONCLUAIT CONCLUIONS CONCLUIEZ CONCLUAIENT\n" +
            "Indicatif futur simple : CONCLURAI CONCLURAS CONCLURA CONCLURONS CONCLUREZ CONCLURONT\n" +
            "Indicatif passé simple : CONCLUS CONCLUT CONCLÛMES CONCLÛTES CONCLURENT\n" +
            "Subjonctif présent : CONCLUE CONCLUES CONCLUIONS CONCLUIEZ CONCLUENT\n" +
            "Subjonctif imparfait : CONCLUSSE CONCLUSSES CONCLÛT CONCLUSSIONS CONCLUSSIEZ CONCLUSSENT\n" +
            "Conditionnel présent : CONCLURAIS CONCLURAIT CONCLURIONS CONCLURIEZ CONCLURAIENT\n" +
            "Impératif : CONCLUS CONCLUONS CONCLUEZ\n" +
            "Participe présent : CONCLUANT\n" +
            "Participe passé : CONCLU CONCLUS CONCLUE CONCLUES\n";

        return BuildAllConj("conclure", rawConjugation);
    }

    /// <summary>
    /// Model for inclure, with a three-form past participle.
    /// </summary>
    private static VerbConjugation build144Conj()
    {
        var rawConjugation =
            "Infinitif : INCLURE\n" +
            "Indicatif présent : INCLUS INCLUT INCLUONS INCLUEZ INCLUENT\n" +
            "Indicatif imparfait : INCLUAIS INCLUAIT INCLUIONS INCLUIEZ INCLUAIENT\n" +
            "Indicatif futur simple : INCLURAI INCLURAS INCLURA INCLURONS INCLUREZ INCLURONT\n" +
            "Indicatif passé simple : INCLUS INCLUT INCLÛMES INCLÛTES INCLURENT\n" +
            "Subjonctif présent : INCLUE INCLUES INCLUIONS INCLUIEZ INCLUENT\n" +
            "Subjonctif imparfait : INCLUSSE INCLUSSES INCLÛT INCLUSSIONS INCLUSSIEZ INCLUSSENT\n" +
            "Conditionnel présent : INCLURAIS INCLURAIT INCLURIONS INCLURIEZ INCLURAIENT\n" +
            "Impératif : INCLUS INCLUONS INCLUEZ\n" +
            "Participe présent : INCLUANT\n" +
            "Participe passé : INCLUS INCLUSE INCLUSES\n";

        return BuildAllConj("inclure", rawConjugation);
    }

    /// <summary>
    /// Model for suivre. SUIS differs at index 3 (S against V), so SUI is stripped.
    /// </summary>
    private static VerbConjugation build145Conj()
    {
        var rawConjugation =
            "Infinitif : SUIVRE\n" +
            "Indicatif présent : SUIS SUIT SUIVONS SUIVEZ SUIVENT\n" +
            "Indicatif imparfait : SUIVAIS SUIVAIT SUIVIONS SUIVIEZ SUIVAIENT\n" +
            "Indicatif futur simple : SUIVRAI SUIVRAS SUIVRA SUIVRONS SUIVREZ SUIVRONT\n" +
            "Indicatif passé simple : SUIVIS SUIVIT SUIVÎMES SUIVÎTES SUIVIRENT\n" +
            "Subjonctif présent : SUIVE SUIVES SUIVIONS SUIVIEZ SUIVENT\n" +
            "Subjonctif imparfait : SUIVISSE SUIVISSES SUIVÎT SUIVISSIONS SUIVISSIEZ SUIVISSENT\n" +
            "Conditionnel présent : SUIVRAIS SUIVRAIT SUIVRIONS SUIVRIEZ SUIVRAIENT\n" +
            "Impératif : SUIS SUIVONS SUIVEZ\n" +
            "Participe présent : SUIVANT\n" +
            "Participe passé : SUIVI SUIVIS SUIVIE SUIVIES\n";

        return BuildAllConj("suivre", rawConjugation);
    }

    /// <summary>
    /// Model for vivre. VIS cuts the prefix to 2 and VÉCUS to 1, so only V is stripped.
    /// </summary>
    private static VerbConjugation build146Conj()
    {
        var rawConjugation =
            "Infinitif : VIVRE\n" +
            "Indicatif présent : VIS VIT VIVONS VIVEZ VIVENT\n" +
            "Indicatif imparfait : VIVAIS VIVAIT VIVIONS VIVIEZ VIVAIENT\n" +
            "Indicatif futur simple : VIVRAI VIVRAS VIVRA VIVRONS VIVREZ VIVRONT\n" +
            "Indicatif passé simple : VÉCUS VÉCUT VÉCÛMES VÉCÛTES VÉCURENT\n" +
            "Subjonctif présent : VIVE VIVES VIVIONS VIVIEZ VIVENT\n" +
            "Subjonctif imparfait : VÉCUSSE VÉCUSSES VÉCÛT VÉCUSSIONS VÉCUSSIEZ VÉCUSSENT\n" +
            "Conditionnel présent : VIVRAIS VIVRAIT VIVRIONS VIVRIEZ VIVRAIENT\n" +
            "Impératif : VIS VIVONS VIVEZ\n" +
            "Participe présent : VIVANT\n" +
            "Participe passé : VÉCU VÉCUS VÉCUE VÉCUES\n";

        return BuildAllConj("vivre", rawConjugation);
    }


    /// <summary>
    /// Model for falloir, made of the infinitive, a past participle and an eight-form Défectif
    /// line. FAILLE differs at index 2, so FA is stripped. The défectif endings become ILLE, LLAIT,
    /// LLU, LLUT, LLÛT, UDRA, UDRAIT, UT.
    /// </summary>
    private static VerbConjugation build210Conj()
    {
        var rawConjugation =
            "Infinitif : FALLOIR\n" +
            "Participe passé : FALLU\n" +
            "Défectif : FAILLE FALLAIT FALLU FALLUT FALLÛT FAUDRA FAUDRAIT FAUT\n";

        return BuildAllConj("falloir", rawConjugation);
    }
    /// <summary>
    /// Model for messeoir, made of the infinitive, one present participle and a ten-form Défectif
    /// line. MESSEYAIENT cuts the prefix to 5 and MESSIED to 4, so MESS is stripped.
    /// </summary>
    private static VerbConjugation build215Conj()
    {
        var rawConjugation =
            "Infinitif : MESSEOIR\n" +
            "Participe présent : MESSÉANT\n" +
            "Défectif : MESSÉANT MESSEYAIENT MESSEYAIT MESSIED MESSIÉE MESSIÉENT MESSIÉRA MESSIÉRAIENT MESSIÉRAIT MESSIÉRONT\n";

        return BuildAllConj("messeoir", rawConjugation);
    }
    /// <summary>
    /// Model for seoir, made of the infinitive, two present participles and an eleven-form Défectif
    /// line. SEYANT cuts the prefix to 2 and SIED to 1, so only S is stripped.
    /// </summary>
    private static VerbConjugation build225Conj()
    {
        var rawConjugation =
            "Infinitif : SEOIR\n" +
            "Participe présent : SÉANT SEYANT\n" +
            "Défectif : SÉANT SEYAIENT SEYAIT SEYANT SIED SIÉE SIÉENT SIÉRA SIÉRAIENT SIÉRAIT SIÉRONT\n";

        return BuildAllConj("seoir", rawConjugation);
    }

    /// <summary>
    /// Turns one labelled text table into a VerbConjugation. It reads the infinitive line, then
    /// looks for each optional section in a fixed order and splits its text on single spaces. It
    /// computes how many leading letters every form shares with baseWord and cuts those letters
    /// off. It then lays some tenses out by repeating entries and passes the base word, the cut
    /// length and the lists to the constructor. Absent sections give empty lists, not null.
    /// </summary>
    private static VerbConjugation BuildAllConj(string baseWord, string rawConjugation)
    {
        // The infinitive must be the first line; idx marks where that line ends.
        var idx = rawConjugation.IndexOf('\n');
        // Unlike the later sections, the infinitive has no presence check. Its label is assumed to
        // exist, and the resulting array is used below without a null test.
        var infinitive = TextTool.Substring(rawConjugation, rawConjugation.IndexOf("Infinitif : ") + "Infinitif : ".Length, idx).Split(' ');
            
        // Drops the infinitive line so that the next section's line is at the start of the
        // remaining text.
        rawConjugation = rawConjugation.Substring(idx + 1);
        // Each section below repeats the same steps: find the end of the current first line,
        // search for the section's label, slice from just after the label up to that end, then
        // drop the line.
        idx = rawConjugation.IndexOf('\n');
        string[] presentIndic = null;
        var pos = rawConjugation.IndexOf("Indicatif présent : ");
        // When a label is missing, nothing is consumed and the same first line is offered to the
        // next label; that is how models such as paître and pouvoir leave out tenses. IndexOf
        // scans the whole remaining text while the slice ends at the first newline. So a label is
        // read correctly only when it sits on the first remaining line, which is why sections must
        // appear in this order.
        if (pos != -1)
        {
            // Slicing starts just past the label, so indentation before the label, as in the semer
            // model, is skipped.
            presentIndic = TextTool.Substring(rawConjugation, pos + "Indicatif présent : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] imperfIndic = null;
        // The imperfect is optional. Frire has none, so its future line meets this check, is left
        // in place, and is then read by the future check.
        pos = rawConjugation.IndexOf("Indicatif imparfait : ");
        if (pos != -1)
        {
            imperfIndic = TextTool.Substring(rawConjugation, pos + "Indicatif imparfait : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] futureIndic = null;
        // A future line can hold one or two spelling runs, as for céder or asseoir, and arrives
        // here as one long line of words.
        pos = rawConjugation.IndexOf("Indicatif futur simple : ");
        if (pos != -1)
        {
            futureIndic = TextTool.Substring(rawConjugation, pos + "Indicatif futur simple : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] passSimpleIndic = null;
        pos = rawConjugation.IndexOf("Indicatif passé simple : ");
        if (pos != -1)
        {
            passSimpleIndic = TextTool.Substring(rawConjugation, pos + "Indicatif passé simple : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] presentSubj = null;
        // A present subjunctive line can be as short as two words, as in the échoir model.
        pos = rawConjugation.IndexOf("Subjonctif présent : ");
        if (pos != -1)
        {
            presentSubj = TextTool.Substring(rawConjugation, pos + "Subjonctif présent : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] imperfSubj = null;
        pos = rawConjugation.IndexOf("Subjonctif imparfait : ");
        if (pos != -1)
        {
            imperfSubj = TextTool.Substring(rawConjugation, pos + "Subjonctif imparfait : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] presentCond = null;
        pos = rawConjugation.IndexOf("Conditionnel présent : ");
        if (pos != -1)
        {
            presentCond = TextTool.Substring(rawConjugation, pos + "Conditionnel présent : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] impIndic = null;
        // Impératif is absent for pouvoir and échoir, among others, and their imperative lists
        // stay empty.
        pos = rawConjugation.IndexOf("Impératif : ");
        if (pos != -1)
        {
            impIndic = TextTool.Substring(rawConjugation, pos + "Impératif : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] presentPart = null;
        pos = rawConjugation.IndexOf("Participe présent : ");
        if (pos != -1)
        {
            presentPart = TextTool.Substring(rawConjugation, pos + "Participe présent : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }

        idx = rawConjugation.IndexOf('\n');
        string[] pastPart = null;
        // The past participle is read before Défectif, so falloir, which has both, keeps FALLU as
        // its participle and its défectif words in a separate list.
        pos = rawConjugation.IndexOf("Participe passé : ");
        if (pos != -1)
        {
            pastPart = TextTool.Substring(rawConjugation, pos + "Participe passé : ".Length, idx).Split(' ');
            rawConjugation = rawConjugation.Substring(idx + 1);
        }
            
        // Défectif is the last section and the only one whose line is not dropped afterwards,
        // since nothing is read after it. It appears in the falloir, messeoir and seoir models.
        idx = rawConjugation.IndexOf('\n');
        string[] defectif = null;
        pos = rawConjugation.IndexOf("Défectif : ");
        if (pos != -1)
        {
            defectif = TextTool.Substring(rawConjugation, pos + "Défectif : ".Length, idx).Split(' ');
        }

        // The shared prefix length starts at the full length of the base word, which is its upper
        // bound.
        var fixedWordLength = baseWord.Length;
        // Builders pass the base word in lower case while the tables are upper case. So the base
        // word is upper-cased first and then passed through TextTool.RemoveAccentuation, as each
        // form is inside getFixedWordLength.
        var baseWordAccentuationRemoved = TextTool.RemoveAccentuation(baseWord.ToUpper());
        // Each call can only shrink the value, so the final value is the prefix shared by the base
        // word and every form of every section. For aimer it goes from 5 on the infinitive to 4 on
        // AIME, then to 3 on AIMONS, and stays 3.
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, infinitive);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, presentIndic);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, imperfIndic);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, futureIndic);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, passSimpleIndic);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, presentSubj);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, imperfSubj);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, presentCond);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, impIndic);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, presentPart);
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, pastPart);
        // Absent sections are null and leave the value unchanged. For falloir, only the
        // infinitive, participle and défectif arrays count, giving 2.
        fixedWordLength = getFixedWordLength(fixedWordLength, baseWordAccentuationRemoved, defectif);
        
        var fInfinitif = new List<string>();
        // Checks through AssertTool that the infinitive line has one or two words; ficher is the
        // model with two.
        AssertTool.AssertIsTrue(infinitive.Length == 1 || infinitive.Length == 2);
        // Substring cannot run past the end here. getFixedWordLength capped the prefix at the
        // length of every form it saw, and every array cut below was passed to it. A form exactly
        // as long as the prefix becomes an empty string, as TEND does for tendre.
        fInfinitif.Add(infinitive[0].Substring(fixedWordLength));
        if (infinitive.Length == 2)
        {
            fInfinitif.Add(infinitive[1].Substring(fixedWordLength));
        }

        var fPresentIndic = new List<string>();
        // Present indicative layout: two, four and six forms are copied, five become six, eight
        // become nine and ten become twelve. For aimer, the five forms are laid out as AIME, AIME,
        // AIMES, AIMONS, AIMEZ, AIMENT and then cut.
        if (presentIndic != null)
        {
            // The accepted counts match the models: two for bruire and frire, four for entraccuser
            // and its like, five for most, six for être, avoir, aller, pouvoir and déchoir, eight
            // for ressayer and ten for asseoir and ouïr.
            AssertTool.AssertIsTrue(presentIndic.Length == 2 || presentIndic.Length == 4 || presentIndic.Length == 5 || presentIndic.Length == 6 || presentIndic.Length == 8 || presentIndic.Length == 10);
            fPresentIndic.Add(presentIndic[0].Substring(fixedWordLength));
            // The first form is written twice for five, eight and ten entries; two, four and six
            // entries are taken as complete.
            if (presentIndic.Length != 6 && presentIndic.Length != 4 && presentIndic.Length != 2)
            {
                fPresentIndic.Add(presentIndic[0].Substring(fixedWordLength));
            }

            fPresentIndic.Add(presentIndic[1].Substring(fixedWordLength));
            // Two-form lines stop after their second entry.
            if (presentIndic.Length > 2)
            {
                fPresentIndic.Add(presentIndic[2].Substring(fixedWordLength));
                fPresentIndic.Add(presentIndic[3].Substring(fixedWordLength));
                if (presentIndic.Length > 4)
                {
                    fPresentIndic.Add(presentIndic[4].Substring(fixedWordLength));
                    // Six forms: the sixth is appended, so the line is copied straight.
                    if (presentIndic.Length == 6)
                    {
                        fPresentIndic.Add(presentIndic[5].Substring(fixedWordLength));
                    }
                    else if (presentIndic.Length == 8)
                    {
                        // Eight forms (ressayer): the second run RESSAIE, RESSAIES, RESSAIENT is
                        // appended unchanged, so the total is nine.
                        fPresentIndic.Add(presentIndic[5].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[6].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[7].Substring(fixedWordLength));
                    }
                    else if (presentIndic.Length == 10)
                    {
                        // Ten forms (asseoir, ouïr): the first form of the second run is written
                        // twice, like the first run's, giving two runs of six.
                        fPresentIndic.Add(presentIndic[5].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[5].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[6].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[7].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[8].Substring(fixedWordLength));
                        fPresentIndic.Add(presentIndic[9].Substring(fixedWordLength));
                    }
                }
            }
        }

        // Imperfect layout: four forms are copied, and five become six by doubling the first. Ten
        // become twelve by doubling the first form of each run, as for fleurir, ouïr and asseoir.
        var fImperfIndic = new List<string>();
        if (imperfIndic != null)
        {
            AssertTool.AssertIsTrue(imperfIndic.Length == 4 || imperfIndic.Length == 5 || imperfIndic.Length == 10);
            fImperfIndic.Add(imperfIndic[0].Substring(fixedWordLength));
            // Only the four-form case skips the doubled first entry.
            if (imperfIndic.Length != 4)
            {
                fImperfIndic.Add(imperfIndic[0].Substring(fixedWordLength));
            }

            fImperfIndic.Add(imperfIndic[1].Substring(fixedWordLength));
            fImperfIndic.Add(imperfIndic[2].Substring(fixedWordLength));
            fImperfIndic.Add(imperfIndic[3].Substring(fixedWordLength));
            if (imperfIndic.Length > 4)
            {
                fImperfIndic.Add(imperfIndic[4].Substring(fixedWordLength));
                if (imperfIndic.Length == 10)
                {
                    fImperfIndic.Add(imperfIndic[5].Substring(fixedWordLength));
                    fImperfIndic.Add(imperfIndic[5].Substring(fixedWordLength));
                    fImperfIndic.Add(imperfIndic[6].Substring(fixedWordLength));
                    fImperfIndic.Add(imperfIndic[7].Substring(fixedWordLength));
                    fImperfIndic.Add(imperfIndic[8].Substring(fixedWordLength));
                    fImperfIndic.Add(imperfIndic[9].Substring(fixedWordLength));
                }
            }
        }
            
        // Future lines are never widened. Four, six, eight or twelve forms are copied in their
        // written order, so two-run models keep the first run's forms before the second's.
        var fFutureIndic = new List<string>();
        if (futureIndic != null)
        {
            AssertTool.AssertIsTrue(futureIndic.Length == 4 || futureIndic.Length == 6 || futureIndic.Length == 8 || futureIndic.Length == 12);
            fFutureIndic.Add(futureIndic[0].Substring(fixedWordLength));
            fFutureIndic.Add(futureIndic[1].Substring(fixedWordLength));
            fFutureIndic.Add(futureIndic[2].Substring(fixedWordLength));
            fFutureIndic.Add(futureIndic[3].Substring(fixedWordLength));
            if (futureIndic.Length > 4)
            {
                fFutureIndic.Add(futureIndic[4].Substring(fixedWordLength));
                fFutureIndic.Add(futureIndic[5].Substring(fixedWordLength));
                if (futureIndic.Length >= 8)
                {
                    fFutureIndic.Add(futureIndic[6].Substring(fixedWordLength));
                    fFutureIndic.Add(futureIndic[7].Substring(fixedWordLength));

                    if (futureIndic.Length == 12)
                    {
                        fFutureIndic.Add(futureIndic[8].Substring(fixedWordLength));
                        fFutureIndic.Add(futureIndic[9].Substring(fixedWordLength));
                        fFutureIndic.Add(futureIndic[10].Substring(fixedWordLength));
                        fFutureIndic.Add(futureIndic[11].Substring(fixedWordLength));
                    }
                }
            }
        }
            
        // Passé simple layout: two forms become three and five become six by doubling the first,
        // and four and six are copied. Ten become twelve, with each run's first form repeated
        // after its second. For échoir, ÉCHUT and ÉCHURENT become ÉCHUT, ÉCHUT, ÉCHURENT.
        var fPassSimpleIndic = new List<string>();
        if (passSimpleIndic != null)
        {
            AssertTool.AssertIsTrue(passSimpleIndic.Length == 2 || passSimpleIndic.Length == 4 || passSimpleIndic.Length == 5 || passSimpleIndic.Length == 6 || passSimpleIndic.Length == 10);
            fPassSimpleIndic.Add(passSimpleIndic[0].Substring(fixedWordLength));
            // Only two- and five-form lines double the first entry at the front.
            if (passSimpleIndic.Length != 6 && passSimpleIndic.Length != 4 && passSimpleIndic.Length != 10)
            {
                fPassSimpleIndic.Add(passSimpleIndic[0].Substring(fixedWordLength));
            }

            fPassSimpleIndic.Add(passSimpleIndic[1].Substring(fixedWordLength));
            // The ten-form case, used by luire, repeats the first form after the second instead,
            // so its first run reads LUIS, LUIT, LUIS.
            if (passSimpleIndic.Length == 10)
            {
                fPassSimpleIndic.Add(passSimpleIndic[0].Substring(fixedWordLength));
            }

            if (passSimpleIndic.Length > 2)
            {
                fPassSimpleIndic.Add(passSimpleIndic[2].Substring(fixedWordLength));
                fPassSimpleIndic.Add(passSimpleIndic[3].Substring(fixedWordLength));
                if (passSimpleIndic.Length > 4)
                {
                    fPassSimpleIndic.Add(passSimpleIndic[4].Substring(fixedWordLength));
                    if (passSimpleIndic.Length >= 6)
                    {
                        fPassSimpleIndic.Add(passSimpleIndic[5].Substring(fixedWordLength));
                        if (passSimpleIndic.Length == 10)
                        {
                            // Second run of the ten-form case, laid out like the first: index 6
                            // goes between two copies of index 5.
                            fPassSimpleIndic.Add(passSimpleIndic[6].Substring(fixedWordLength));
                            fPassSimpleIndic.Add(passSimpleIndic[5].Substring(fixedWordLength));
                            fPassSimpleIndic.Add(passSimpleIndic[7].Substring(fixedWordLength));
                            fPassSimpleIndic.Add(passSimpleIndic[8].Substring(fixedWordLength));
                            fPassSimpleIndic.Add(passSimpleIndic[9].Substring(fixedWordLength));
                        }
                    }
                }
            }
        }

        // Present subjunctive layout: the repeated first form goes in third place, after the
        // second. Five forms become six (FINISSE, FINISSES, FINISSE, ...), two become three, eight
        // become nine and ten become twelve. Four and six forms are copied.
        var fPresentSubj = new List<string>();
        if (presentSubj != null)
        {
            AssertTool.AssertIsTrue(presentSubj.Length == 2 || presentSubj.Length == 4 || presentSubj.Length == 5 || presentSubj.Length == 6 || presentSubj.Length == 8 || presentSubj.Length == 10);
            fPresentSubj.Add(presentSubj[0].Substring(fixedWordLength));
            fPresentSubj.Add(presentSubj[1].Substring(fixedWordLength));
            // The repeat is added for two, five, eight and ten forms; the two-form échoir line
            // becomes ÉCHOIE, ÉCHOIENT, ÉCHOIE.
            if (presentSubj.Length != 6 && presentSubj.Length != 4)
            {
                fPresentSubj.Add(presentSubj[0].Substring(fixedWordLength));
            }

            if (presentSubj.Length > 2)
            {
                fPresentSubj.Add(presentSubj[2].Substring(fixedWordLength));
                fPresentSubj.Add(presentSubj[3].Substring(fixedWordLength));

                if (presentSubj.Length > 4)
                {
                    fPresentSubj.Add(presentSubj[4].Substring(fixedWordLength));
                    if (presentSubj.Length == 6)
                    {
                        fPresentSubj.Add(presentSubj[5].Substring(fixedWordLength));
                    }
                    else if (presentSubj.Length == 8)
                    {
                        fPresentSubj.Add(presentSubj[5].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[6].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[7].Substring(fixedWordLength));
                    }
                    else if (presentSubj.Length == 10)
                    {
                        // Ten forms (asseoir, ouïr): the second run also repeats its first form in
                        // third place, giving ASSOIE, ASSOIES, ASSOIE and so on.
                        fPresentSubj.Add(presentSubj[5].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[6].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[5].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[7].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[8].Substring(fixedWordLength));
                        fPresentSubj.Add(presentSubj[9].Substring(fixedWordLength));
                    }
                }
            }
        }

        // Imperfect subjunctive lines are copied as they are, with one, two, four or six forms.
        var fImperfSubj = new List<string>();
        if (imperfSubj != null)
        {
            AssertTool.AssertIsTrue(imperfSubj.Length == 1 || imperfSubj.Length == 2 || imperfSubj.Length == 4 || imperfSubj.Length == 6);
            fImperfSubj.Add(imperfSubj[0].Substring(fixedWordLength));
            if (imperfSubj.Length > 1)
            {
                fImperfSubj.Add(imperfSubj[1].Substring(fixedWordLength));
                if (imperfSubj.Length > 2)
                {
                    fImperfSubj.Add(imperfSubj[2].Substring(fixedWordLength));
                    fImperfSubj.Add(imperfSubj[3].Substring(fixedWordLength));
                    if (imperfSubj.Length > 4)
                    {
                        fImperfSubj.Add(imperfSubj[4].Substring(fixedWordLength));
                        fImperfSubj.Add(imperfSubj[5].Substring(fixedWordLength));
                    }
                }
            }
        }

        // Conditional layout: four and eight forms are copied, five become six and ten become
        // twelve. Each five-form run has its first form doubled, so céder gets CÉDERAIS twice and
        // later CÈDERAIS twice.
        var fPresentCond = new List<string>();
        if (presentCond != null)
        {
            AssertTool.AssertIsTrue(presentCond.Length == 4 || presentCond.Length == 5 || presentCond.Length == 8 || presentCond.Length == 10);
            fPresentCond.Add(presentCond[0].Substring(fixedWordLength));
            if (presentCond.Length != 8 && presentCond.Length != 4)
            {
                fPresentCond.Add(presentCond[0].Substring(fixedWordLength));
            }

            fPresentCond.Add(presentCond[1].Substring(fixedWordLength));
            fPresentCond.Add(presentCond[2].Substring(fixedWordLength));
            fPresentCond.Add(presentCond[3].Substring(fixedWordLength));
            if (presentCond.Length > 4)
            {
                fPresentCond.Add(presentCond[4].Substring(fixedWordLength));
                if (presentCond.Length >= 8)
                {
                    fPresentCond.Add(presentCond[5].Substring(fixedWordLength));
                    // Eight forms are two four-form runs, as in compénétrer, and get no repeat;
                    // only the ten-form case doubles index 5.
                    if (presentCond.Length != 8)
                    {
                        fPresentCond.Add(presentCond[5].Substring(fixedWordLength));
                    }

                    fPresentCond.Add(presentCond[6].Substring(fixedWordLength));
                    fPresentCond.Add(presentCond[7].Substring(fixedWordLength));

                    if (presentCond.Length == 10)
                    {
                        fPresentCond.Add(presentCond[8].Substring(fixedWordLength));
                        fPresentCond.Add(presentCond[9].Substring(fixedWordLength));
                    }
                }
            }
        }

        // Imperative layout: one, two, three and six forms are copied in order, while a four-form
        // line has its last entry moved into second place.
        var fImpIndic = new List<string>();
        if (impIndic != null)
        {
            AssertTool.AssertIsTrue(impIndic.Length == 1 || impIndic.Length == 2 || impIndic.Length == 3 || impIndic.Length == 4 || impIndic.Length == 6);
            fImpIndic.Add(impIndic[0].Substring(fixedWordLength));
            if (impIndic.Length > 1)
            {
                fImpIndic.Add(impIndic[1].Substring(fixedWordLength));
                if (impIndic.Length > 2)
                {
                    fImpIndic.Add(impIndic[2].Substring(fixedWordLength));
                    if (impIndic.Length == 4)
                    {
                        // Only ressayer has four imperative forms. After the endings IE, YE and
                        // YONS are added, YEZ is inserted at position 1, giving IE, YEZ, YE, YONS.
                        fImpIndic.Insert(1, impIndic[3].Substring(fixedWordLength));
                    }
                    else if (impIndic.Length == 6)
                    {
                        // Six forms, as for vouloir, asseoir and ouïr, are appended as they stand,
                        // with the alternative forms next to each other.
                        fImpIndic.Add(impIndic[3].Substring(fixedWordLength));
                        fImpIndic.Add(impIndic[4].Substring(fixedWordLength));
                        fImpIndic.Add(impIndic[5].Substring(fixedWordLength));
                    }
                }
            }
        }

        // One or two present participles, copied in order; fleurir, ouïr, asseoir, déchoir, échoir
        // and seoir have two.
        var fPresentPart = new List<string>();
        if (presentPart != null)
        {
            AssertTool.AssertIsTrue(presentPart.Length == 1 || presentPart.Length == 2);
            fPresentPart.Add(presentPart[0].Substring(fixedWordLength));
            if (presentPart.Length == 2)
            {
                fPresentPart.Add(presentPart[1].Substring(fixedWordLength));
            }
        }
            
        // Past participle forms are copied in their written order for one to five, seven, eight or
        // nine entries. Six is not among the accepted counts.
        var fPastPart = new List<string>();
        if (pastPart != null)
        {
            AssertTool.AssertIsTrue(pastPart.Length == 1 || pastPart.Length == 2 || pastPart.Length == 3 || pastPart.Length == 4 || pastPart.Length == 5 || pastPart.Length == 7 || pastPart.Length == 8 || pastPart.Length == 9);
            fPastPart.Add(pastPart[0].Substring(fixedWordLength));
            if (pastPart.Length > 1)
            {
                fPastPart.Add(pastPart[1].Substring(fixedWordLength));
                if (pastPart.Length > 2)
                {
                    fPastPart.Add(pastPart[2].Substring(fixedWordLength));
                    if (pastPart.Length > 3)
                    {
                        fPastPart.Add(pastPart[3].Substring(fixedWordLength));
                        if (pastPart.Length > 4)
                        {
                            fPastPart.Add(pastPart[4].Substring(fixedWordLength));
                            if (pastPart.Length >= 7)
                            {
                                fPastPart.Add(pastPart[5].Substring(fixedWordLength));
                                fPastPart.Add(pastPart[6].Substring(fixedWordLength));
                                if (pastPart.Length >= 8)
                                {
                                    fPastPart.Add(pastPart[7].Substring(fixedWordLength));
                                    if (pastPart.Length >= 9)
                                    {
                                        fPastPart.Add(pastPart[8].Substring(fixedWordLength));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Défectif words are copied one by one with no count check and no layout, so the line can
        // hold any number of them.
        var fDefectif = new List<string>();
        if (defectif != null)
        {
            foreach (var word in defectif)
            {
                fDefectif.Add(word.Substring(fixedWordLength));
            }
        }
            
        // Absent sections arrive as empty lists. fixedWordLength is passed along with the lists,
        // which hold only the parts after the cut.
        return new VerbConjugation(baseWord, fixedWordLength, fInfinitif, fPresentIndic,
            fImperfIndic, fFutureIndic, fPassSimpleIndic, fPresentSubj, fImperfSubj, fPresentCond,
            fImpIndic, fPresentPart, fPastPart, fDefectif);
    }

    /// <summary>
    /// Shrinks a running prefix length until baseWord and every form in conjugations agree on all
    /// letters before it; each form is first passed through TextTool.RemoveAccentuation. The
    /// parameter terminationLength carries that prefix length in and out, and BuildAllConj chains
    /// the calls section by section.
    /// </summary>
    private static int getFixedWordLength(int terminationLength, string baseWord, string[] conjugations)
    {
        // An absent section contributes nothing and returns the length unchanged.
        if (conjugations != null)
        {
            foreach (var conj in conjugations)
            {
                // Capping at the form's length keeps the index loop inside the form, and it
                // guarantees that BuildAllConj's later Substring(fixedWordLength) fits every form.
                terminationLength = Math.Min(terminationLength, conj.Length);
                var conjTmp = TextTool.RemoveAccentuation(conj);
                // Compares letter by letter up to the current bound. The base word is at least
                // that long because the bound started at its length and only shrinks.
                for (var i = 0; i < terminationLength; i++)
                {
                    if (baseWord[i] != conjTmp[i])
                    {
                        // The first mismatch sets the bound to its index; for example, NIONS
                        // against NIER stops at i equal to 2.
                        terminationLength = Math.Min(terminationLength, i);
                        break;
                    }
                }
            }
        }
        return terminationLength;
    }

    /// <summary>
    /// Public entry point. It looks up the model for conjugationID and lets that VerbConjugation
    /// conjugate verbInfinitive into outAllWords, passing invPastPart and normalize through
    /// untouched. The model tables are built on first use.
    /// </summary>
    public static void Conjugate(ISet<string> outAllWords, string verbInfinitive, int conjugationID, bool invPastPart,
        bool normalize)
    {
        // An unknown ID throws KeyNotFoundException here, from the dictionary indexer, before the
        // assertion runs.
        var vc = getConjugation(conjugationID);
        AssertTool.AssertNotNull(vc);
        // The ID is handed on a second time, together with the caller's set and flags.
        vc.Conjugate(conjugationID, outAllWords, verbInfinitive, invPastPart, normalize);
    }

    /// <summary>
    /// Returns whatever the stored VerbConjugation reports through getBaseVerb for this ID. Like
    /// getConjugation, it builds the table on first use and throws KeyNotFoundException for an
    /// unknown ID.
    /// </summary>
    public static string getBaseWord(int conjugationID)
    {
        return GetInitConjugations()[conjugationID].getBaseVerb();
    }
}
