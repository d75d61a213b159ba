/*
 * Recognises a fixed set of dictionary-style lines by exact text and reports whether a given line
 * is one of them. Each listed line has an uppercase inflected headword, sometimes with a ¦ marker
 * or a bracketed pronunciation, then an arrow and a lowercase base form ending in a period. The
 * single static method keeps no state and depends on no call order, so it can be called on any
 * line in any sequence. The class is partial, so this list sits beside the other members of the
 * same type.
 */
namespace TalreLia.definitions.builder
{
    public partial class CleanDefsSpecialCases
    {
        /// <summary>
        /// Returns true only when the whole line equals one of the case labels below, and false for
        /// every other input. No trimming, case folding or parsing happens first. A line read with
        /// a trailing space, a trailing newline, lowercase letters or a different spacing around
        /// the arrow falls through to false. It never throws: a null or empty line goes to the
        /// default branch.
        /// </summary>
        public static bool RemoveLineSpecialCase(string line)
        {
            // A switch on a string compares with ordinal, case-sensitive equality against each
            // constant label. Accented letters must match code unit for code unit, so "É" written
            // as a precomposed character and "E" followed by a combining accent are different
            // strings here. For example, "ÉMAUX --> émail." matches only with the same composition
            // as the label.
            switch (line)
            {
                // Entries keep the exact shape of the source lines: headword, optional ¦, optional
                // bracket, a space, "-->", a space, the target and a final period. Dropping the
                // period gives false. For example, "ACINI¦ --> acinus" without the period returns
                // false.
                case "ACINI¦ --> acinus.":
                case "ACQUÉRESSE --> acquéreur.":
                case "AFICIONADA --> aficionado.":
                case "ALDERMEN¦ --> alderman.":
                // The ¦ marker is part of the compared text. "ALTI --> alto." without it does not
                // match this label, and adding a ¦ to a line that lacks one here also stops it
                // matching.
                case "ALTI¦ --> alto.":
                case "ALUMNI¦ --> alumnus.":
                case "AMATRICE --> amateur.":
                case "AMMONIAQUE --> ammoniac.":
                case "ANDALOUSE --> andalou.":
                case "ANTISLASHES --> antislash.":
                case "APPARATCHIKI¦ --> apparatchik.":
                case "ARCHIFAUSSE --> archifaux.":
                case "ARCHIFAVORITE --> archifavori.":
                case "ARCHINULLE --> archinul.":
                // The base form after the arrow need not share a prefix with the headword.
                // Matching never looks inside the string, so entries such as AREG to erg behave
                // exactly like regular ones.
                case "AREG¦ --> erg.":
                case "ARIOSI¦ --> arioso.":
                case "ASHKENAZIM¦ --> ashkenazi.":
                case "ASPIRAUX --> aspirail.":
                case "ATTIKAMÈQUE --> attikamek.":
                case "AULX --> ail.":
                case "AUTRICE --> auteur.":
                case "AUXDITS --> audit adj.":
                case "AUXQUELS --> auquel.":
                // Many entries pair an English-style plural ending in IES or ES with a singular
                // target, for example BABIES to baby. Each plural is listed on its own because
                // nothing here derives one form from another.
                case "BABIES --> baby.":
                // Bracketed text after the headword is compared literally too. "BAESINE --> baes."
                // without "[bazin]" returns false, and so does a bracket with different spacing.
                case "BAESINE [bazin] --> baes.":
                case "BAGADOU¦ --> bagad.":
                case "BAGGIES --> baggy.":
                // Headwords ending in ESSE or ERESSE pair with a shorter base after the arrow, as
                // BAILLERESSE with bailleur. The list holds only the spellings written out; other
                // words with the same ending are not caught by any pattern.
                case "BAILLERESSE --> bailleur.":
                case "BAILLIVE --> bailli.":
                case "BANI¦ --> ban.":
                case "BARLONGUE --> barlong.":
                case "BARMEN¦ --> barman.":
                case "BATCHES --> batch.":
                // A target can name two base forms joined by "et", as "bail et bau". The line is
                // still a single literal, and a line naming only one of them does not match.
                case "BAUX --> bail et bau.":
                case "BELLE --> beau.":
                // Targets may carry grammatical tags such as "n.m.", "adj." or "n. et adj.". These
                // tags are part of the key, so the same headword with another tag or none returns
                // false.
                case "BENI --> ben n.m.":
                case "BÉNIGNE --> bénin.":
                case "BÉOTHUQUE --> béothuk.":
                case "BERSAGLIERI¦ [bèrsalyéri] --> bersaglier.":
                case "BÊTASSE --> bêta adj. et n.":
                case "BEURETTE --> beur.":
                case "BIZNESSMEN¦ --> biznessman.":
                case "BIZNESSWOMEN¦ --> biznesswoman.":
                case "BLANCHE --> blanc.":
                case "BLUESMEN¦ --> bluesman.":
                case "BLUSHES --> blush.":
                case "BOBBIES --> bobby.":
                case "BODIES --> body.":
                case "BOLIVARES [-rès] --> bolivar.":
                case "BONSHOMMES --> bonhomme n.m.":
                case "BONZESSE --> bonze.":
                case "BORGNESSE --> borgne.":
                case "BOUGRESSE --> bougre.":
                case "BOYESSE [bo-] --> boy.":
                case "BRANDIES --> brandy.":
                case "BRAVI¦ --> bravo n.m.":
                case "BRÈVE --> bref.":
                case "BRUNCHES --> brunch.":
                case "BUGGIES --> buggy.":
                case "BULLFINCHES --> bullfinch.":
                case "BUSHES --> bush.":
                case "BUSHMEN¦ --> bushman.":
                case "BUSINESSMEN¦ --> businessman.":
                case "BUSINESSWOMEN¦ --> businesswoman.":
                // A target can end with a number before the period, as "butor 2.". The digit must
                // appear exactly as written.
                case "BUTORDE --> butor 2.":
                case "CADUQUE --> caduc.":
                case "CAMERAMEN¦ --> cameraman.":
                case "CANZONI¦ --> canzone.":
                case "CÂPRESSE --> câpre n. et adj.":
                case "CARBONARI¦ --> carbonaro.":
                case "CARFERRIES --> carferry.":
                case "CASSONI¦ --> cassone.":
                case "CASTRA --> castrum.":
                case "CELLAE¦ [-é] --> cella.":
                case "CHAMPISSE --> champi.":
                case "CHAOUIA [-wiya] --> chaoui.":
                case "CHATTE --> chat.":
                case "CHEBA [chèba] --> cheb.":
                case "CHERRIES --> cherry.":
                case "CHLAMYDIAE¦ [klamidyé] --> chlamydia.":
                case "CHOUCHOUTE --> chouchou.":
                case "CHOUTE --> chou.":
                case "CIEUX --> ciel.":
                case "CLASHES --> clash.":
                case "CLERGYMEN¦ --> clergyman.":
                case "CLOWNESSE --> clown.":
                case "COACHES --> coach.":
                case "COACQUÉRESSE --> coacquéreur.":
                case "COAUTRICE --> coauteur.":
                case "COCCI¦ [koksi] --> coccus.":
                case "CODEMANDERESSE --> codemandeur.":
                case "COÉPOUSE --> coépoux.":
                case "COITE --> coi.":
                case "COJUMELLE --> cojumeau.":
                // Brackets can appear on the target side as well, as "colon [kolon]". Both
                // bracketed parts must be present and spelled the same for a match.
                case "COLONES [-ès] --> colon [kolon].":
                case "COMPAGNE --> compagnon.":
                case "CONCERTI¦ --> concerto.":
                case "CONCERTINI¦ --> concertino.":
                case "CONDOTTIERI¦ --> condottiere.":
                case "CONQUISTADORES [-rès] --> conquistador.":
                case "CONTRALTI¦ --> contralto.":
                case "CONTREMAÎTRESSE --> contremaître.":
                case "COPINE --> copain.":
                case "CORAUX --> corail.":
                case "COSIES --> cosy.":
                case "COTRAVAUX --> cotravail.":
                case "COUROI¦ [-roy] --> couros.":
                case "CRASHES --> crash.":
                case "CROSSCOUNTRIES --> crosscountry.":
                case "CROSSMEN¦ --> crossman.":
                case "CROSSWOMEN¦ --> crosswoman.":
                case "DANDIES --> dandy.":
                case "DÉFENDERESSE --> défendeur.":
                case "DEMANDERESSE --> demandeur.":
                case "DERBIES --> derby.":
                case "DESDITS --> dudit.":
                case "DESQUELS --> duquel.":
                case "DEVINERESSE --> devin.":
                case "DIVERTIMENTI¦ --> divertimento.":
                case "DOLLIES --> dolly.":
                case "DOÑA --> don.":
                case "DOUCE --> doux.":
                case "ÉMAUX --> émail.":
                case "EMPORIA¦ --> emporium.":
                case "ENCHANTERESSE --> enchanteur.":
                case "ÉPOUSE --> époux.":
                case "ESQUIMAUDE --> esquimau.":
                case "EXTRADOUCE --> extradoux.":
                case "EXTRAFRAÎCHE --> extrafrais.":
                case "EXTREMA¦ --> extremum.":
                case "FANTASIES --> fantasy.":
                case "FAUSSE --> faux adj. et n.m.":
                case "FAVORITE --> favori.":
                case "FÉLIBRESSE --> félibre.":
                case "FERMAUX --> fermail.":
                case "FERRIES --> ferry.":
                case "FEUILLANTINE --> feuillant.":
                case "FIFTYFIFTIES --> fiftyfifty.":
                case "FLAMENCA --> flamenco.":
                case "FLASHES --> flash.":
                case "FLUSHES --> flush.":
                case "FOFOLLE --> foufou.":
                // FOL¦ and FOLLE both lead to fou but are separate labels, because each distinct
                // source line needs its own case. The same holds for MOL¦ and MOLLE, NOUVEL¦ and
                // NOUVELLE, VIEIL¦ and VIEILLE.
                case "FOL¦ --> fou.":
                case "FOLLE --> fou.":
                case "FOLLEDINGUE --> foldingue.":
                case "FRAÎCHE --> frais.":
                case "FRANCHE --> franc.":
                case "FRANQUE --> franc.":
                case "GADJÉ¦ --> gadjo.":
                case "GAGMEN¦ --> gagman.":
                case "GAGWOMEN¦ --> gagwoman.":
                case "GEEKETTE [gik-] --> geek.":
                case "GELATI¦ [djé-] --> gelato.":
                case "GÉMELLE --> gémeau.":
                case "GEMMAUX --> gemmail.":
                case "GÉNOVÉFINE --> génovéfain.":
                // This target lists two bases with their own tags, "gens n.f. et gent adj.". Only
                // the full text matches.
                case "GENTES --> gens n.f. et gent adj.":
                case "GENTILSHOMMES --> gentilhomme.":
                case "GENTLEMEN¦ --> gentleman.":
                case "GENTRIES --> gentry.":
                case "GLASSES --> glass.":
                case "GOÏM¦ --> goï.":
                case "GOUROUTE --> gourou.":
                case "GOYIM¦ --> goy.":
                case "GOYM¦ --> goy.":
                case "GRECQUE --> grec.":
                case "GRUPPETTI¦ --> gruppetto.":
                case "GUARANIES [gwaranyès] --> guarani n.m.":
                case "GUÉRILLÉRA --> guérilléro.":
                case "GUPPIES --> guppy.":
                // A bracket can hold just an apostrophe, as "[']" here and on HOBBIES and HUSKIES.
                // It is compared like any other character.
                case "HASSIDIM¦ ['] --> hassid.":
                case "HIPPEIS [-éïs] --> hippeus.":
                case "HOBBIES ['] --> hobby.":
                case "HÔTESSE --> hôte.":
                case "HUSKIES ['] --> husky.":
                case "HYPERNOVAE¦ [-nové] --> hypernova.":
                case "ICEUX --> icelui.":
                case "IMPRESARII¦ --> imprésario.":
                case "INCHES [inch] --> inch.":
                case "JALOUSE --> jaloux.":
                case "JAZZMEN¦ --> jazzman.":
                case "JAZZWOMEN¦ --> jazzwoman.":
                case "JOUVENCELLE --> jouvenceau.":
                case "JUDOKATE --> judoka.":
                case "JUMELLE --> jumeau.":
                case "KIBBOUTZIM¦ --> kibboutz.":
                case "KOUROI¦ [-roy] --> kouros.":
                case "KSOUR¦ --> ksar.":
                case "LADIES --> lady.":
                // Casing is kept after the arrow too: this target begins with a capital, "Land.".
                // A line ending in "land." returns false, because the comparison is case-sensitive
                // on both sides.
                case "LÄNDER¦ [lènder] --> Land.":
                // One label can hold two headwords separated by a comma. LESQUELLES also has its
                // own label further down, so both the combined line and the single line return
                // true.
                case "LAQUELLE, LESQUELLES --> lequel.":
                case "LARRONNESSE --> larron.":
                case "LATIFUNDIA¦ --> latifundium.":
                case "LATINA --> latino.":
                case "LAVATORIES --> lavatory.":
                case "LAZZARONI¦ --> lazzarone.":
                case "LEI¦ [lèy] --> leu.":
                case "LEITMOTIVE¦ --> leitmotiv.":
                case "LEPTA¦ --> lepton [-ton].":
                // Very short lines such as "LES --> le." match only in full. A bare "LES", or a
                // longer line that begins with this text, does not match.
                case "LES --> le.":
                case "LESDITES --> ladite.":
                case "LESDITS --> ledit.":
                case "LESQUELLES --> lequel.":
                case "LESQUELS --> lequel.":
                case "LEVA [léva] --> lev.":
                case "LIBRETTI¦ --> libretto.":
                case "LICHOUSE --> lichoux.":
                case "LIEDER¦ [lideur] --> lied.":
                case "LOBBIES --> lobby.":
                // Text can follow a bracket before the arrow, as "[k] ou [s]". The whole sequence
                // must be exact.
                case "LOCI¦ [k] ou [s] --> locus.":
                case "LONGUE --> long.":
                case "LORRIES --> lorry.":
                case "LOULOUTE --> loulou n.":
                case "LOULOUTTE --> loulou n.":
                case "LUNCHES --> lunch.":
                // Possessive and article forms (MA, MES, SA, SES, TA, TES, NOS, VOS) appear as
                // short standalone entries that point to a base such as mon or notre.
                case "MA --> mon.":
                case "MADELINIENNE --> madelinot.":
                case "MAFFIOSI¦ --> maffioso.":
                case "MAFIOSI¦ --> mafioso.":
                case "MAHOUSSE --> mahous.":
                case "MAÎTRESSE --> maître.":
                case "MALBARAISE --> malbar.":
                case "MALIGNE --> malin.":
                case "MANCELLE --> manceau.":
                case "MAOUSSE --> maous.":
                case "MAQUERELLE --> maquereau.":
                case "MARKKAA¦ --> markka.":
                case "MATCHES --> match.":
                case "MAXIMA¦ --> maximum.":
                case "MÉHARA¦ --> méhari.":
                case "MES --> mon.":
                case "MESDAMES --> madame.":
                case "MESDEMOISELLES --> mademoiselle.":
                case "MESSEIGNEURS --> monseigneur.":
                case "MESSIEURS --> monsieur.":
                case "MICMAQUE --> micmac adj.":
                case "MIDRASHIM¦ --> midrash.":
                case "MIDSHIPMEN¦ --> midshipman.":
                case "MILADIES --> milady.":
                case "MINIMA¦ --> minimum.":
                case "MISSES --> miss.":
                case "MITSVOT¦ [-ot] --> mitsva.":
                case "MOL¦ --> mou.":
                case "MOLLE --> mou.":
                case "MONSIGNORI¦ --> monsignor et monsignore.":
                case "MORVANDELLE --> morvandeau et morvandiau.":
                case "MOUDJAHIDDIN¦ [-din] --> moudjahid.":
                case "MOUDJAHIDIN¦ [-din] --> moudjahid.":
                // Ligatures such as Æ, and Œ in the last target, are single characters that must
                // appear as such. A line spelled with AE in place of Æ does not match.
                case "NÆVI¦ --> nævus.":
                case "NAGI [g] --> naga.":
                case "NÉOGRECQUE --> néogrec.":
                case "NEUVE --> neuf.":
                case "NONOTE --> nono.":
                case "NOS --> notre.":
                case "NOSSEIGNEURS --> monseigneur.":
                case "NOUVEL¦ --> nouveau.":
                case "NOUVELLE --> nouveau.":
                case "NOVAE¦ [nové] --> nova.":
                case "NURAGHI¦ --> nuraghe.":
                case "OBLONGUE --> oblong.":
                case "OCULI¦ --> oculus.":
                case "OGRESSE --> ogre.":
                case "OPPIDA¦ --> oppidum.":
                case "OPTIMA¦ --> optimum.":
                case "OSTRACA¦ --> ostracon.":
                case "OSTRAKA¦ --> ostrakon.":
                case "PAGHJELLE¦ [-gyélé] --> paghjella.":
                case "PAGI¦ [g] --> pagus.":
                case "PALMIPARTITE --> palmiparti.":
                case "PANTIES --> panty.":
                case "PARAPUBLIQUE --> parapublic.":
                case "PARTIES --> party.":
                case "PARTISANTE --> partisan.":
                // A parenthetical remark sits between the bracket and the arrow. It is part of the
                // literal key, including its inner spaces and periods.
                case "PARTITE [-té] (inv. mais partite adj.) --> partita.":
                case "PASTOURELLE --> pastoureau.":
                case "PÉCHERESSE --> pécheur.":
                case "PENALTIES --> penalty.":
                // PENCE¦ and PENNIES both point to penny, each as its own exact line. One matching
                // says nothing about the other.
                case "PENCE¦ [pèns] --> penny.":
                case "PENNIES --> penny.":
                case "PÉONES [péonès] --> péon.":
                case "PETITOUNE --> petitou.":
                case "PFENNIGE¦ [-ge] --> pfennig.":
                case "PHYLA¦ --> phylum.":
                case "PIANISSIMI¦ --> pianissimo.":
                case "PINZUTI¦ [pinsout] --> pinzutu.":
                case "PIPERESSE --> pipeur.":
                case "PIZZAIOLI¦ --> pizzaiolo.":
                case "PIZZICATI¦ --> pizzicato.":
                case "PODIA¦ --> podion.":
                case "POLICEMEN¦ --> policeman.":
                case "POLICEWOMEN¦ --> policewoman.":
                case "PRESTISSIMI¦ --> prestissimo.":
                case "PROPHÉTESSE --> prophète.":
                case "PUBLIQUE --> public.":
                case "PUCELLE --> puceau.":
                case "PUNCHES --> punch [peunch].":
                case "PUNKETTE --> punk.":
                case "PUPAZZI¦ --> pupazzo.":
                case "PUTTI¦ --> putto.":
                case "QUAKERESSE [kwèkrès] --> quaker.":
                case "QUANTA¦ [k(w)-an-] --> quantum.":
                case "QUETZALES [-lès] --> quetzal.":
                case "RANCHES --> ranch.":
                case "RASHES --> rash.":
                case "RECORDMEN¦ --> recordman.":
                case "RECORDWOMEN¦ --> recordwoman.":
                case "RÉIS [réïs] --> real n.m.":
                case "RICERCARI¦ --> ricercare.":
                case "RIGOLOTE --> rigolo.":
                case "ROUSSE --> roux.":
                case "RUGBYMEN¦ --> rugbyman.":
                case "RUGBYWOMEN¦ --> rugbywoman.":
                case "SA --> son.":
                case "SAMMIES --> sammy.":
                case "SANDWICHES --> sandwich.":
                case "SAUVE --> sauf.":
                case "SCENARII¦ --> scénario.":
                case "SCHERZI¦ [skèrdzi] --> scherzo.":
                case "SCOTCHES --> scotch.":
                case "SCRATCHES --> scratch.":
                case "SCUTA¦ --> scutum.":
                case "SÈCHE --> sec.":
                case "SÉCRÉTRICE --> sécréteur.":
                // Order of the labels does not affect the result; SEIGNEURESSE sits before
                // SEFARDIM here and both still match. Each label must stay unique, because C#
                // rejects duplicate case labels, so adding a line already in the list stops the
                // build.
                case "SEIGNEURESSE --> seigneur.":
                case "SEFARDIM¦ --> sefardi.":
                case "SERINGUEIRA [séringé(y)-] --> seringueiro.":
                case "SERINGUERA [séringé-] --> seringueiro.":
                case "SERRATI¦ --> serratus.":
                case "SERVE --> serf.":
                case "SES --> son.":
                case "SHERRIES --> sherry.":
                case "SHIMMIES --> shimmy.":
                case "SHORTIES --> shorty.":
                case "SHOWMEN¦ --> showman.":
                case "SKETCHES --> sketch.":
                case "SLASHES --> slash.":
                case "SMASHES --> smash.":
                case "SOLEARES [soléarès] --> solea.":
                case "SOLI¦ --> solo.":
                case "SOPRANI¦ --> soprano.":
                case "SOUPIRAUX --> soupirail.":
                case "SPEAKEASIES --> speakeasy.":
                case "SPEAKERINE --> speaker.":
                case "SPEECHES --> speech.":
                case "SPORTSMEN¦ --> sportsman.":
                case "SPORTSWOMEN¦ --> sportswoman.":
                case "SQUASHES --> squash.":
                case "STACCATI¦ --> staccato.":
                // STEWARDESS differs from the nearby ESSE entries only in its final letters.
                // Matching is on the whole literal, so a near-identical spelling gives false.
                case "STEWARDESS --> steward.":
                case "STIMULI¦ --> stimulus.":
                case "STOTINKI¦ --> stotinka.":
                case "SULKIES --> sulky.":
                case "SUPERMEN¦ --> superman.":
                case "SUPERNOVAE¦ [-nové] --> supernova.":
                case "SUPERWOMEN¦ --> superwoman.":
                case "SUPREMA¦ --> supremum.":
                case "SURTRAVAUX --> surtravail.":
                case "SWITCHES --> switch.":
                case "TA --> ton.":
                case "TAMALES [-lès] --> tamal.":
                case "TANGUERA --> tanguero.":
                case "TAXA --> taxum.":
                case "TAXIMEN¦ --> taximan.":
                case "TCHERVONTSY¦ --> tchervonets.":
                case "TÉLÉTRAVAUX --> télétravail.":
                case "TEMPI¦ --> tempo.":
                case "TENNISMEN¦ --> tennisman.":
                case "TENNISWOMEN¦ --> tenniswoman.":
                case "TENORINI¦ --> ténorino.":
                case "TES --> ton.":
                case "TIERCE --> tiers.":
                case "TOCCATE¦ [-té] --> toccata.":
                case "TOLARJI¦ [-ryi] --> tolar.":
                case "TOLBA --> taleb.":
                case "TOMMIES --> tommy.":
                case "TORÉRA --> toréro.":
                case "TORIES --> tory.":
                case "TORTE --> tors.":
                case "TOUARÈGUE --> touareg.":
                case "TOUBABESSE --> toubab.":
                case "TOURANGELLE --> tourangeau.":
                case "TOUS --> tout.":
                case "TRAÎTRESSE --> traître.":
                case "TRAVAUX --> travail.":
                case "TRULLI¦ --> trullo.":
                case "TUMULI¦ --> tumulus.":
                case "TURQUE --> turc.":
                case "TYPOTE --> typo.":
                case "UNETELLE¦ --> untel.":
                case "VALGA¦ --> valgus.":
                case "VANTAUX --> vantail.":
                case "VARA¦ --> varus.":
                case "VENDERESSE --> vendeur.":
                case "VENGERESSE --> vengeur.":
                case "VENTAUX --> ventail.":
                case "VEUVE --> veuf.":
                case "VIEIL¦ --> vieux.":
                case "VIEILLE --> vieux.":
                case "VIOQUE --> vioc.":
                case "VITRAUX --> vitrail.":
                // A bracket can hold a single accented letter, as "[é]". It must use the same
                // character as in the label.
                case "VOCERI¦ [é] --> vocéro.":
                case "VOS --> votre.":
                case "VOYOUTE --> voyou.":
                case "WALLABIES --> wallaby.":
                case "WATTMEN¦ --> wattman.":
                case "WHISKIES --> whisky.":
                case "WINCHES --> winch.":
                case "YACHTMEN¦ --> yachtman.":
                case "YACHTSMEN¦ --> yachtsman.":
                case "YACHTSWOMEN¦ --> yachtswoman.":
                case "YACHTWOMEN¦ --> yachtwoman.":
                case "YEOMEN¦ --> yeoman.":
                case "YESHIVOT¦ [-ot] --> yeshiva.":
                // The target here starts with the ligature œ. Like the rest of the list, it
                // matches only when the input has the same character and the final period.
                case "YEUX --> œil.":
                case "ZINGARI¦ [dzin-] --> zingaro.":
                    // Every case label above falls through to this one statement, so all listed
                    // lines share the same true result. A new line is added by placing one more
                    // case label anywhere above this return.
                    return true;
                // Catches every string not listed above, including null, the empty string and
                // listed lines with any extra or missing character.
                default:
                    // False is the result for all unmatched input, so a caller never gets an
                    // exception from this method, only a yes or no.
                    return false;
            }

        }
    }
}
