using System;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    ///     Implementiert die Benutzer konfigurierbaren Einstellungen fuer InTouch.
    /// </summary>
    public class InTouchConfiguration : StationConfiguration, IInTouchConfiguration
    {
        /// <summary>
        ///     Gibt zur?ck/setzt ob die Applikation vom Benutzer beendet werden
        ///     kann.
        /// </summary>
        public Boolean AllowApplicationExit { get; private set; }

        /// <summary>
        ///     Gibt an ob die Anwendung automatisch ausgef?hrt werden soll.
        /// </summary>
        public Boolean ApplicationAutostart { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob der Benutzer Fahrzeit erfassen soll.
        /// </summary>
        public Boolean HideDrivingPeriods { get; private set; }

        /// <summary>
        ///     <para>Gibt ueber InTouch die Zeitspanne vor, nach der Ortungsmeldungen</para>
        ///     <para>mindestens gesendet werden sollen.</para>
        /// </summary>
        public TimeSpan SaveLocationMessagesTimeSpan { get; private set; }

        /// <summary>
        ///     <para>Gibt ueber InTouch die Zeitspanne vor, in der</para>
        ///     <para>Datenaustausch mit der InTouch-Zentrale durchgef?hrt werden soll.</para>
        /// </summary>
        public TimeSpan DataTransportTimeSpan { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob Kenntzeichen gespeichert werden sollen.
        /// </summary>
        public Boolean SaveVehicleId { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob die Personnelnummer gespeichert werden soll.
        /// </summary>
        public Boolean SaveVehiclePersonalIdentificationNumber { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob die Firma erneut zugeordnet werden soll.
        /// </summary>
        public Boolean ReassociateCompany { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob der Benutzer den Empfang einer Nachricht
        ///     quittieren soll.
        /// </summary>
        public Boolean SignalMessageReceipt => true;


        /// <summary>
        ///     Gibt zur?ck/setzt ob der Benutzer nach dem Erhalt einer Tour
        ///     zur Annahme gezwungen wird.
        /// </summary>
        public Boolean ForceTourAccept { get; private set; }

        /// <summary>
        ///     <para>Gibt ueber InTouch an ob es der Reihenfolge von Touren erlaubt</para>
        ///     <para>ver?ndert zu werden.</para>
        /// </summary>
        public Boolean TourOrderCanChange { get; private set; }

        /// <summary>
        ///     <para>Gibt ueber InTouch an ob Stationen einer Tour neu angeordnet</para>
        ///     <para>werden duerfen.</para>
        /// </summary>
        public Boolean StationsCanReorder { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob der Benutzer die Tour aufsetzen darf.
        /// </summary>
        public Boolean TourResetEnabled { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an ob eine unvollstaendige Tour beendet
        ///     werden kann.
        /// </summary>
        public Boolean TourIncompleteFinishEnabled { get; private set; }

        /// <summary>
        ///     Gibt zur?ck/setzt ob die Statusreihenfolge von InTouch ueberwacht wird.
        /// </summary>
        public Boolean StrictStatusOrder { get; private set; }

        /// <summary>
        ///     <para>Gibt ueber InTouch an ob</para>
        ///     Laden/Abfahren Aktionen anzeigt werden sollen.
        /// </summary>
        public Boolean ShowFinishedStation { get; private set; }

        /// <summary>
        ///     <para>Gibt zur?ck/setzt ob beendete Stationen angezeigt werden</para>
        ///     <para>sollen.</para>
        /// </summary>
        public Boolean HideFinishedStation { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie der Tourstart ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionTourStart { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie die Ankunft ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionArrival { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie der Beginn des Ladens/Entladens
        ///     ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionLoadingStart { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie der Abschluss des Ladens/Entladens
        ///     ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionLoadingEnd { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie das Abfahren ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionDeparture { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch an wie das Tourende ausgeloest werden soll.
        /// </summary>
        public DrivingStateAction DrivingActionTourEnd { get; private set; }

        /// <summary>
        ///     <para>Gibt zur?ck/setzt wann die Gewichtserfassung aufgerufen</para>
        ///     <para>werden soll.</para>
        /// </summary>
        public ActionTrigger WeightReturnLoadingAction { get; private set; }


        /// <summary>
        ///     <para>Gibt zur?ck/setzt wann die Gewichtserfassung aufgerufen</para>
        ///     <para>werden soll.</para>
        /// </summary>
        public ActionTrigger WeightReturnUnloadingAction { get; private set; }


        /// <summary>
        ///     Gibt zur?ck/setzt den CarLo Hauptdatensatz der Kontrollliste.
        /// </summary>
        public Int64 TourStartChecklistNumber { get; private set; }

        /// <summary>
        ///     Gibt zur?ck/setzt den CarLo Hauptdatensatz der Kontrollliste.
        /// </summary>
        public Int64 TourEndChecklistNumber { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch vordefinierte Nachrichtentexte zurueck.
        /// </summary>
        public String[] MessageTemplates { get; private set; }

        /// <summary>
        ///     Gibt ueber InTouch vordefinierte Problembeschreibungen zurueck.
        /// </summary>
        public String[] ProblemMessages { get; private set; }

        /// <summary>
        ///     <para>Gibt zur?ck/setzt ob das Gewicht direkt von Stapelrechner</para>
        ///     <para>?bernommen wird.</para>
        /// </summary>
        public Boolean ReturnOfWeightSetManual { get; private set; }


        /// <summary>
        /// Gibt an ob Fotos erstellt werden dürfen.
        /// </summary>
        public bool TakePicture { get; private set; }

        /// <summary>
        /// Gibt an ob Fotos aus der Gallerie hinzugefügt werden dürfen
        /// </summary>
        public bool PictureFromGallery { get; private set; }

        /// <summary>
        /// Gibt an ob der Fahrer vorkonfigurierte Problembeschreibungen auswählen darf
        /// </summary>
        public bool AllowToSelectMessagesForProblems { get; private set; }

        /// <summary>
        /// Gibt an ob der Status einer Station vom Mobilen gelöscht werden darf
        /// </summary>
        public bool StationCanBeReset { get; private set; }

        /// <summary>
        /// Gibt an, wann das Zielzeitfenster für die Ankunftszeit schließt
        /// </summary>
        public ExpectedArrival ExpectedArrival { get; private set; }

        /// <summary>
        /// Gibt an, ob die Fahrzeugeigenschaften bei der Streckenberechnung berücksichtigt werden
        /// </summary>
        public bool ConsiderTruckAttributes { get; private set; }

        /// <summary>
        /// Gibt an, ob die Fahrzeugeigenschaften übertragen werden sollen
        /// </summary>
        public bool TransferTruckInformation { get; private set; }

        /// <summary>
        /// Gibt an, ob soll InTouch bei Ankunft anzeigen soll
        /// </summary>
        public bool ShowinTouchWhenArriving { get; private set; }

        /// <summary>
        /// Gibt an, wann eine Navigation erlaubt ist
        /// </summary>
        public CorridorNavigation CorridorNavigation { get; private set; }

        /// <summary>
        /// Gibt an, wie wird die Navigation entschieden soll
        /// </summary>
        public RoutingBy RoutingBy { get; private set; }

        /// <summary>
        /// Gibt an, welche Report beim Entladen von CarLo geöffnet wird
        /// </summary>
        public ActionTrigger FormUnLoadingAction { get; private set; }

        /// <summary>
        /// Gibt an, welche Report beim Laden von CarLo geöffnet wird
        /// </summary>
        public ActionTrigger FormLoadingAction { get; private set; }

        /// <summary>
        /// Gibt an, die FIS jederzeit erstellt werden kann
        /// </summary>
        public bool FormSetManual { get; private set; }

        /// <summary>
        /// Muss der Bericht ausgefüllt werden
        /// </summary>
        public bool FormMustBeCompleted { get; private set; }

        /// <summary>
        /// Gibt an, welche Report beim Entladen angezeigt werden sollen (HTML)
        /// </summary>
        public ActionTrigger HtmlReportUnloadingAction { get; private set; }

        /// <summary>
        /// Gibt an, welche Report beim Laden angezeigt werden sollen (HTML)
        /// </summary>
        public ActionTrigger HtmlReportLoadingAction { get; private set; }

        /// <summary>
        /// Gibt an, dass der Bericht manuel erstellt werden kann (HTML)
        /// </summary>
        public bool HtmlReportSetManual { get; private set; }

        /// <summary>
        /// Gibt an, dass die Ankunft automatisch gesetzt werden soll
        /// </summary>
        public bool SetArrivalAutomatically { get; private set; }

        /// <summary>
        /// Gibt an, das die Abfahrt automatisch gesetzt werden soll
        /// </summary>
        public bool SetDepartureAutomatically { get; private set; }

        /// <summary>
        /// Gibt an, ob der Fahrer die Beginn des Ladens/Entladens setzen darf
        /// </summary>
        public bool IndividualStations { get; private set; }

        /// <summary>
        /// Gibt an, das zu Beginn des Ladens oder Entladen die KM angefragt werden soll.
        /// </summary>
        public bool IndividualStationsRequestTimes { get; private set; }

        /// <summary>
        /// Gibt an, das wieviel m der Fahrer sich von der Station entfernt sein sollte, bevor einen Ankunft aktiviert ist.
        /// </summary>
        public int RadiusAroundTheStation { get; private set; }

        /// <summary>
        /// Gibt an, ob der Fahrer die Ankunft manuel aktivieren kann.
        /// </summary>
        public UserRights UserRightArrival { get; private set; }

        /// <summary>
        /// Gibt an, ob der Fahrer das Beginnen des Ladens/Entladens aktivieren kann.
        /// </summary>
        public UserRights UserRightBeginLoadingUnloading { get; private set; }

        /// <summary>
        /// Gibt an, ob der Fahrer das Beenden des Ladens/Entladens aktivieren kann.
        /// </summary>
        public UserRights UserRightEndLoadingUnloading { get; private set; }

        /// <summary>
        /// Gibt an, ob der Fahrer die Abfahrt aktivieren kann.
        /// </summary>
        public UserRights UserRightDeparture { get; private set; }

        /// <summary>
        /// Gibt die WRFNR des ersten Felds im Bericht an
        /// </summary>
        public int FormWriteBackCarLoField1 { get; private set; }

        /// <summary>
        /// Gibt an, wie wird der erste Field im Bericht auf dem Gerät benennt werden
        /// </summary>
        public string FormNameOnDeviceField1 { get; private set; }

        /// <summary>
        /// Gibt an, das der Field im Bericht echt ist
        /// </summary>
        public bool FormField1Required { get; private set; }

        /// <summary>
        /// Gibt die WRFNR des zweiten Felds im Bericht an
        /// </summary>
        public int FormWriteBackCarLoField2 { get; private set; }

        /// <summary>
        /// Gibt an, wie wird der zweite Field im Bericht auf dem Gerät benennt werden
        /// </summary>
        public string FormNameOnDeviceField2 { get; private set; }

        /// <summary>
        /// Gibt an, das der Field im Bericht echt ist
        /// </summary>
        public bool FormField2Required { get; private set; }

        /// <summary>
        /// Gibt das Level  des Protokolles an
        /// </summary>
        public Level LogLevel { get; private set; }

        /// <summary>
        /// Gibt die maximale Größe des Protokolles an
        /// </summary>
        public int MaxLogSize { get; private set; }

        /// <summary>
        /// Gibt die Liste von Checklisten, die auf dem CarLO definert sind
        /// </summary>
        public IChecklist[] ChecklistDefinitions { get; private set; }

        /// <summary>
        /// Gibt die Liste von Ladeeinheitenberichte-Zahlen an
        /// </summary>
        public long[] GeneralChecklistsNumbers { get; private set; }

        /// <summary>
        /// Gibt an, wie wird einen Ladeeinheitenbericht beim Entladen geöffnet
        /// </summary>
        public ActionTrigger LoadingUnitReportUnloadingAction { get; private set; }

        /// <summary>
        /// Gibt an, wie wird einen Ladeeinheitenbericht beim Laden geöffnet
        /// </summary>
        public ActionTrigger LoadingUnitReportLoadingAction { get; private set; }

        /// <summary>
        /// Gibt an, das die LadeeinheitenBerichten manuel erstellt werden können?
        /// </summary>
        public bool LoadingUnitReportSetManual { get; private set; }

        /// <summary>
        /// Gibt an, das die Confirgurationen aufgrund der Auftratyp
        /// </summary>
        public IStationConfiguration[] TransportTypeConfiguration { get; private set; }

        /// <summary>
        /// Gibt die entsprechende Konfiguration für eine Auftragtyp zurück
        /// </summary>
        public IStationConfiguration GetStationConfiguration(long? stationType)
        {
            // A null, zero or negative type always falls back to this global configuration, so
            // callers get a non-null result for any station.
            if(stationType == null || stationType <= 0)
                return this;

            //Die folgenden Klammern bitte beibehalten
            return TransportTypeConfiguration?.FirstOrDefault(c => (c.TypeNumber == stationType)) ?? this;
        }

        /// <summary>
        /// Returns null when ChecklistDefinitions is null or no definition has that number, so
        /// callers must check the result before use.
        /// </summary>
        public IChecklist GetChecklistByNumber(long number)
        {
            // ReSharper disable once PossibleNullReferenceException
            return ChecklistDefinitions?.FirstOrDefault(c => (c.Number == number));
        }
        // Members of the current service contracts that the M4A server does not send.
        public bool ActivateTour { get; set; }
        public string[] Articles { get; set; }
        public bool AttachDocument { get; set; }
        public bool AutomaticallyDeactiveGpsPositionInStandby { get; set; }
        public PositionChecklistDisplay ChecklistPositionLoadingDisplayType { get; set; }
        public PositionChecklistDisplay ChecklistPositionUnloadingDisplayType { get; set; }
        public bool CreatingPositionsAllowed { get; set; }
        public bool CreatingSsccOnDeviceAllowed { get; set; }
        public IInTouchDocumentCategoryAssignment[] DocumentCategoryAssignments { get; set; }
        public IInTouchLink[] LinksCommon { get; set; }
        public SignatureMode LoadingUnitReportSignatureModeLoading { get; set; }
        public SignatureMode LoadingUnitReportSignatureModeUnloading { get; set; }
        public long LoginChecklistNumber { get; set; }
        public NavigationAppOption NavigationAppOption { get; set; }
        public bool OptionalSsccViewUnloading { get; set; }
        public string[] Packages { get; set; }
        public IProblemMessage[] ProblemMessagesConfiguration { get; set; }
        public bool ScanDocument { get; set; }
        public bool ShowTourTimes { get; set; }
        public bool SsccConfigurationActive { get; set; }
        public bool SsccConfigurationLoadingActive { get; set; }
        public bool SsccConfigurationUnloadingActive { get; set; }
        public ISccConfiguration[] SsccLoadingConfiguration { get; set; }
        public ISccConfiguration[] SsccUnloadingConfiguration { get; set; }
    }
}
