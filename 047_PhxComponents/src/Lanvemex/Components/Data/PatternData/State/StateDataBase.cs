using Phx.Components.Data.PatternData.Tables;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Phx.Components.Data.PatternData.State
{
    #region State
    /// <summary>
    /// Защищённый базовый класс для базового состояния данных
    /// </summary>
    internal abstract partial class StateDataBase : IStateDataBase
    {
        #region Методы

        /// <summary>
        /// Обновление информации об использовании
        /// </summary>
        public virtual void UpdateUsedInformation()
        {
            #region дополняем обработку состояний используемыми ссылками
            #region инициализируем коллекции ссылок на таблицы
            // инициируем коллекцию хранения ключей
            var tableKeys = new HashSet<Key16>[59];
            // проходим все возможные типы таблиц
            for (int i = 0; i < tableKeys.Length; i++)
            {
                // создаем коллекцию ключей таблицы
                tableKeys[i] = new HashSet<Key16>();
            }

            // создаем коллекцию для хранения ключей музыкальных таблиц
            var keKeys = new HashSet<Key16>();
            // создаем коллекцию для хранения ключей таблиц комбинаций решеток
            var caKeys = new HashSet<Key16>();
            // создаем коллекцию для хранения ключей комбинаций нитеводителей
            var kaKeys = new HashSet<Key16>();
            #endregion
            #region обрабатываем используемые управляющие данные состояния
            // обрабатываем таблицу комбинации решеток
            var ca = defaultControlDataOfState.Get<IControlDataCA>(ControlDataKind.CA);
            // если в таблице используется комбинация решеток
            if (ca.Key.HasValue && ca.Key.Value.Key != 0)
            {
                // добавляем ключ таблицы в коллекцию музыкальных таблиц
                keKeys.Add(ca.Key.Value);
                // добавляем ключ в коллекцию комбинаций решеток
                caKeys.Add(ca.Key.Value);
            }

            // обрабатываем таблицу комбинации нитеводителей
            var ma = defaultControlDataOfState.Get<IControlDataMa>(ControlDataKind.MA);
            // если в таблице используется комбинация нитеводителей
            if (ma.Key.HasValue && ma.Key.Value.Key != 0)
            {
                // добавляем ключ таблицы в коллекцию музыкальных таблиц
                keKeys.Add(ma.Key.Value);
                // добавляем ключ в коллекцию комбинаций нитеводителей
                kaKeys.Add(ma.Key.Value);
            }

            // обрабатываем таблицу опускания главной системы вязания
            var takeDownMain = defaultControlDataOfState.Get<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
            // если в таблице используется опускание главной системы вязания
            if (takeDownMain.Key.HasValue && takeDownMain.Key.Value.Key != 0)
                // добавляем ключ в таблицу опускания главной системы вязания
                tableKeys[(int)TableKind.TakeDownMain].Add(takeDownMain.Key.Value);

            // обрабатываем таблицу опускания вспомогательной системы вязания
            var takeDownAuxiliary = defaultControlDataOfState.Get<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
            // если в таблице используется опускание вспомогательной системы вязания
            if (takeDownAuxiliary.Key.HasValue && takeDownAuxiliary.Key.Value.Key != 0)
                // добавляем ключ в таблицу опускания вспомогательной системы вязания
                tableKeys[(int)TableKind.TakeDownAuxiliary].Add(takeDownAuxiliary.Key.Value);

            // обрабатываем таблицу скорости каретки
            var carriageSpeed = defaultControlDataOfState.Get<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
            // если в таблице используется скорость каретки
            if (carriageSpeed.Key.HasValue && carriageSpeed.Key.Value.Key != 0)
                // добавляем ключ в таблицу скорости каретки
                tableKeys[(int)TableKind.CarriageSpeed].Add(carriageSpeed.Key.Value);


            // обрабатываем таблицу поставщиков
            var provider = defaultControlDataOfState.Get<IControlDataFournisseur>(ControlDataKind.Fournisseur);
            // если в таблице используется поставщик
            if (provider.Key.HasValue && provider.Key.Value.Key != 0)
                // добавляем ключ в таблицу поставщиков
                tableKeys[(int)TableKind.FournisseurIndex].Add(provider.Key.Value);


            // обрабатываем перечень таблиц печати
            var sintralPrint = defaultControlDataOfState.Get<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
            // проходим все ключи таблиц
            foreach (var key in sintralPrint.Keys)
                // добавляем найденный ключ
                tableKeys[(int)TableKind.SintralPrint].Add(key);

            // обрабатываем таблицы циклов
            var cycles = defaultControlDataOfState.Get<IControlDataCycles>(ControlDataKind.Cycles);
            // проходим все ключи таблиц
            foreach (var key in cycles.Keys)
                // добавляем найденный ключ
                tableKeys[(int)TableKind.Cycle].Add(key);

            // обрабатываем таблицу функции выбора
            var selectionFunction = defaultControlDataOfState.Get<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
            // если в таблице используется функция выбора
            if (selectionFunction.Key.HasValue && selectionFunction.Key.Value.Key != 0)
                // добавляем ключ в таблицу функции выбора
                tableKeys[(int)TableKind.RowSintralFunctionCall].Add(selectionFunction.Key.Value);

            // обрабатываем таблицу длины стежка
            var stitchLengthFront = defaultControlDataOfState.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            // если в таблице используется длина стежка
            if (stitchLengthFront.Key.HasValue && stitchLengthFront.Key.Value.Key != 0)
                // добавляем ключ в таблицу длины стежка
                tableKeys[(int)TableKind.StitchLength].Add(stitchLengthFront.Key.Value);

            // обрабатываем таблицу длины стежка
            var stitchLengthRear = defaultControlDataOfState.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
            // если в таблице используется длина стежка
            if (stitchLengthRear.Key.HasValue && stitchLengthRear.Key.Value.Key != 0)
                // добавляем ключ в таблицу длины стежка
                tableKeys[(int)TableKind.StitchLength].Add(stitchLengthRear.Key.Value);

            // обрабатываем таблицу длины второго яруса стежка
            var stitchLengthSecondFront = defaultControlDataOfState.Get<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
            // если в таблице используется длина стежка
            if (stitchLengthSecondFront.Key.HasValue && stitchLengthSecondFront.Key.Value.Key != 0)
                // добавляем ключ в таблицу длины стежка
                tableKeys[(int)TableKind.StitchLengthSecond].Add(stitchLengthSecondFront.Key.Value);

            // обрабатываем таблицу длины второго яруса стежка
            var stitchLengthSecondRear = defaultControlDataOfState.Get<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
            // если в таблице используется длина стежка
            if (stitchLengthSecondRear.Key.HasValue && stitchLengthSecondRear.Key.Value.Key != 0)
                // добавляем ключ в таблицу длины стежка
                tableKeys[(int)TableKind.StitchLengthSecond].Add(stitchLengthSecondRear.Key.Value);

            // обрабатываем таблицу величины возврата
            var reclaimingFront = defaultControlDataOfState.Get<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
            // если в таблице используется величина возврата
            if (reclaimingFront.Key.HasValue && reclaimingFront.Key.Value.Key != 0)
                // добавляем ключ в таблицу величины возврата
                tableKeys[(int)TableKind.Reclaiming].Add(reclaimingFront.Key.Value);

            // обрабатываем таблицу величины возврата
            var reclaimingRear = defaultControlDataOfState.Get<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
            // если в таблице используется величина возврата
            if (reclaimingRear.Key.HasValue && reclaimingRear.Key.Value.Key != 0)
                // добавляем ключ в таблицу величины возврата
                tableKeys[(int)TableKind.Reclaiming].Add(reclaimingRear.Key.Value);

            // обрабатываем таблицу ydi
            var ydi = defaultControlDataOfState.Get<IControlDataYdi>(ControlDataKind.Ydi);
            // если в таблице используется ydi
            if (ydi.Key.HasValue && ydi.Key.Value.Key != 0)
                // добавляем ключ в таблицу ydi
                tableKeys[(int)TableKind.Ydi].Add(ydi.Key.Value);

            // обрабатываем таблицу коррекции диаметра пружины платины
            var presserFootCorrection = defaultControlDataOfState.Get<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
            // если в таблице используется коррекция диаметра пружины платины
            if (presserFootCorrection.Key.HasValue && presserFootCorrection.Key.Value.Key != 0)
                // добавляем ключ в таблицу коррекции диаметра пружины платины
                tableKeys[(int)TableKind.PresserFootCorrection].Add(presserFootCorrection.Key.Value);

            // обрабатываем таблицу YPI
            var ypi = defaultControlDataOfState.Get<IControlDataYpi>(ControlDataKind.Ypi);
            // если в таблице используется YPI
            if (ypi.Key.HasValue && ypi.Key.Value.Key != 0)
                // добавляем ключ в таблицу YPI
                tableKeys[(int)TableKind.Ypi].Add(ypi.Key.Value);

            // обрабатываем таблицу YCI
            var yci = defaultControlDataOfState.Get<IControlDataYci>(ControlDataKind.Yci);
            // если в таблице используется YCI
            if (yci.Key.HasValue && yci.Key.Value.Key != 0)
                // добавляем ключ в таблицу YCI
                tableKeys[(int)TableKind.Yci].Add(yci.Key.Value);

            // обрабатываем таблицу YCLI
            var ycli = defaultControlDataOfState.Get<IControlDataYcli>(ControlDataKind.Ycli);
            // если в таблице используется YCLI
            if (ycli.Key.HasValue && ycli.Key.Value.Key != 0)
                // добавляем ключ в таблицу YCLI
                tableKeys[(int)TableKind.Ycli].Add(ycli.Key.Value);

            // обрабатываем таблицу коррекции задвижки
            var rackingCorrection = defaultControlDataOfState.Get<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
            // если в таблице используется UVTO
            if (rackingCorrection.Key.HasValue && rackingCorrection.Key.Value.Key != 0)
                // добавляем ключ в таблицу UVTO
                tableKeys[(int)TableKind.RackingCorrection].Add(rackingCorrection.Key.Value);

            // обрабатываем таблицу коррекции диаметра пружины платины
            presserFootCorrection = defaultControlDataOfState.Get<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
            // если в таблице используется коррекция диаметра пружины платины
            if (presserFootCorrection.Key.HasValue && presserFootCorrection.Key.Value.Key != 0)
                // добавляем ключ в таблицу коррекции диаметра пружины платины
                tableKeys[(int)TableKind.PresserFootCorrection].Add(presserFootCorrection.Key.Value);

            // обрабатываем таблицу поставщика данных
            provider = defaultControlDataOfState.Get<IControlDataFournisseur>(ControlDataKind.Fournisseur);
            // если в таблице используется поставщик данных
            if (provider.Key.HasValue && provider.Key.Value.Key != 0)
                // добавляем ключ в таблицу поставщика данных
                tableKeys[(int)TableKind.FournisseurIndex].Add(provider.Key.Value);

            // обрабатываем таблицу коррекции расстояния между игольницами
            var distance = defaultControlDataOfState.Get<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
            // если в таблице используется коррекции расстояния между игольницами
            if (distance.Key.HasValue && distance.Key.Value.Key != 0)
                // добавляем ключ в таблицу коррекции расстояния между игольницами
                tableKeys[(int)TableKind.NeedleBedDistance].Add(distance.Key.Value);
            #endregion

            #region обрабатываем используемые ключи данных второй картинки
            // если используется ключ комбинации решеток по умолчанию
            if (defaultNeedleData.DefaultFormModuleKey.Key != 0)
                // добавляем ключ таблицы к коллекции комбинаций решеток
                keKeys.Add(defaultNeedleData.DefaultFormModuleKey.UnFlaggedKey);

            // если используется ключ комбинации решеток по умолчанию
            if (defaultNeedleData.DefaultFormModuleKeyL1.Key != 0)
                // добавляем ключ таблицы к коллекции комбинаций решеток
                keKeys.Add(defaultNeedleData.DefaultFormModuleKeyL1.UnFlaggedKey);

            // если используется ключ жаккарда по умолчанию
            if (defaultNeedleData.DefaultJacquardKeyValue.Key != 0)
                // добавляем ключ таблицы к коллекции жаккардов
                tableKeys[(int)TableKind.Jacquard].Add(defaultNeedleData.DefaultJacquardKeyValue.UnFlaggedKey);

            // если используется ключ комбинации нитеводителей по умолчанию
            if (defaultNeedleData.DefaultKeKeyValue.Key != 0)
                // добавляем ключ таблицы к коллекции комбинаций нитеводителей
                keKeys.Add(defaultNeedleData.DefaultKeKeyValue.UnFlaggedKey);

            // если индекс длины стежка ЯВНО определен для переднего переплетающего яруса
            if (defaultNeedleData.DefaultStitchLengthIndexFrontValue.Key != 0)
                // добавляем ключ таблицы к коллекции длин стежков
                tableKeys[(int)TableKind.StitchLength].Add(defaultNeedleData.DefaultStitchLengthIndexFrontValue);

            // если индекс длины стежка ЯВНО определен для заднего переплетающего яруса
            if (defaultNeedleData.DefaultStitchLengthIndexRearValue.Key != 0)
                // добавляем ключ таблицы к коллекции длин стежков
                tableKeys[(int)TableKind.StitchLength].Add(defaultNeedleData.DefaultStitchLengthIndexRearValue);
            #endregion

            #region обрабатываем используемые ссылки на таблицы для каждой строки
            // запускаем многопоточную обработку строк
            Parallel.ForEach(rows, (row) =>
            {
                // инициируем признак того, что формирование ссылки для переднего яруса нитеводителя выполнялось
                var f = false;
                // инициируем признак того, что формирование ссылки для заднего яруса нитеводителя выполнялось
                var r = false;
                #region обрабатываем используемые управляющие данные для строки
                // проходим все используемые данные
                foreach (var usedControlData in row.UsedControlData)
                {
                    // в зависимости от типа управляющих данных
                    switch (usedControlData)
                    {
                        // если определены явные управляющие данные
                        // other version: case ControlDataKind.DATA_KIND_EXPLICIT: (no such kind here)
                            // выходим из обработки
                            // break;

                        // если обрабатывается таблица комбинации решеток
                        case ControlDataKind.CA:
                            // обрабатываем таблицу комбинации решеток
                            var ca = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                            // если в таблице используется комбинация решеток
                            if (ca.Key.HasValue && ca.Key.Value.Key != 0)
                                // блокируем доступ к музыкальным таблицам
                                lock (keKeys)
                                {
                                    // добавляем ключ таблицы в коллекцию музыкальных таблиц
                                    keKeys.Add(ca.Key.Value);
                                    // добавляем ключ в коллекцию комбинаций решеток
                                    caKeys.Add(ca.Key.Value);
                                }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица комбинации нитеводителей
                        case ControlDataKind.MA:
                            // обрабатываем таблицу комбинации нитеводителей
                            var ma = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA);
                            // если в таблице используется комбинация нитеводителей
                            if (ma.Key.HasValue && ma.Key.Value.Key != 0)
                                // блокируем доступ к музыкальным таблицам
                                lock (keKeys)
                                {
                                    // добавляем ключ таблицы в коллекцию музыкальных таблиц
                                    keKeys.Add(ma.Key.Value);
                                    // добавляем ключ в коллекцию комбинаций нитеводителей
                                    kaKeys.Add(ma.Key.Value);
                                }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица опускания главной системы вязания
                        case ControlDataKind.TakeDownMain:
                            // обрабатываем таблицу опускания главной системы вязания
                            var takeDownMain = row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                            // если в таблице используется опускание главной системы вязания
                            if (takeDownMain.Key.HasValue && takeDownMain.Key.Value.Key != 0)
                                // блокируем доступ к таблице комбинаций опусканий главной вязальной системы
                                lock (tableKeys[(int)TableKind.TakeDownMain])
                                    // добавляем ключ таблицы к комбинаций опусканий главной вязальной системы
                                    tableKeys[(int)TableKind.TakeDownMain].Add(takeDownMain.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица опускания вспомогательной системы вязания
                        case ControlDataKind.TakeDownAuxiliary:
                            // обрабатываем таблицу опускания вспомогательной системы вязания
                            var takeDownAuxiliary = row.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                            // если в таблице используется опускание вспомогательной системы вязания
                            if (takeDownAuxiliary.Key.HasValue && takeDownAuxiliary.Key.Value.Key != 0)
                                // блокируем доступ к таблице комбинаций опусканий вспомогательной вязальной системы
                                lock (tableKeys[(int)TableKind.TakeDownAuxiliary])
                                    // добавляем ключ таблицы к комбинаций опусканий вспомогательной вязальной системы
                                    tableKeys[(int)TableKind.TakeDownAuxiliary].Add(takeDownAuxiliary.Key.Value);
                            // выходим из обработки
                            break;

                        // если обрабатывается таблица скорости вязания
                        case ControlDataKind.CarriageSpeed:
                            // обрабатываем таблицу скорости вязания
                            var carriageSpeed = row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                            // если в таблице используется скорость каретки
                            if (carriageSpeed.Key.HasValue && carriageSpeed.Key.Value.Key != 0)
                                // блокируем доступ к таблице скорости каретки
                                lock (tableKeys[(int)TableKind.CarriageSpeed])
                                    // добавляем ключ таблицы в коллекцию скоростей каретки
                                    tableKeys[(int)TableKind.CarriageSpeed].Add(carriageSpeed.Key.Value);
                            // выходим из обработки
                            break;
                        // если обрабатывается таблица печати
                        case ControlDataKind.SintralPrint:
                            // обрабатываем таблицу печати
                            var sintralPrint = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);

                            // проходим все ключи таблиц
                            foreach (var key in sintralPrint.Keys)
                            {
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.SintralPrint])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.SintralPrint].Add(key);
                            }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица циклов
                        case ControlDataKind.Cycles:
                            // обрабатываем таблицу циклов
                            var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);

                            // проходим все ключи таблиц
                            foreach (var key in cycles.Keys)
                            {
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.Cycle])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.Cycle].Add(key);
                            }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица функции выбора
                        case ControlDataKind.SintralFunction:
                            // обрабатываем таблицу функции выбора
                            var selectionFunction = row.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
                            // если в таблице используется функция выбора
                            if (selectionFunction.Key.HasValue && selectionFunction.Key.Value.Key != 0)
                                // блокируем доступ к таблице функции выбора
                                lock (tableKeys[(int)TableKind.RowSintralFunctionCall])
                                    // добавляем ключ таблицы к коллекции функций выбора
                                    tableKeys[(int)TableKind.RowSintralFunctionCall].Add(selectionFunction.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается данные длины стежка переднего переплетенияя
                        case ControlDataKind.StitchLengthFront:
                            // обрабатываем таблицу длины стежка переднего переплетенияя
                            var stitchLengthFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                            // если в таблице используется длина стежка
                            if (stitchLengthFront.Key.HasValue && stitchLengthFront.Key.Value.Key != 0)
                                // блокируем доступ к таблице длин стежков
                                lock (tableKeys[(int)TableKind.StitchLength])
                                    // добавляем ключ таблицы к коллекции длин стежков
                                    tableKeys[(int)TableKind.StitchLength].Add(stitchLengthFront.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается данные длины стежка заднего переплетения
                        case ControlDataKind.StitchLengthRear:
                            // обрабатываем таблицу длины стежка заднего переплетения
                            var stitchLengthRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                            // если в таблице используется длина стежка
                            if (stitchLengthRear.Key.HasValue && stitchLengthRear.Key.Value.Key != 0)
                                // блокируем доступ к таблице длин стежков
                                lock (tableKeys[(int)TableKind.StitchLength])
                                    // добавляем ключ таблицы к коллекции длин стежков
                                    tableKeys[(int)TableKind.StitchLength].Add(stitchLengthRear.Key.Value);
                            // выходим из обработки
                            break;

                        // если обрабатывается таблица длины стежка второго яруса переднего переплетенияя
                        case ControlDataKind.StitchLengthSecondFront:
                            // обрабатываем длину стежка второго яруса переднего переплетенияя
                            var stitchLengthSecondFront = row.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
                            // если в таблице используется длина стежка
                            if (stitchLengthSecondFront.Key.HasValue && stitchLengthSecondFront.Key.Value.Key != 0)
                                // блокируем доступ к таблице длин стежков
                                lock (tableKeys[(int)TableKind.StitchLengthSecond])
                                    // добавляем ключ таблицы к коллекции длин стежков
                                    tableKeys[(int)TableKind.StitchLengthSecond].Add(stitchLengthSecondFront.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается данные длины стежка второго яруса заднего переплетения
                        case ControlDataKind.StitchLengthSecondRear:
                            // обрабатываем длину стежка второго яруса заднего переплетения
                            var stitchLengthSecondRear = row.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
                            // если в таблице используется длина стежка
                            if (stitchLengthSecondRear.Key.HasValue && stitchLengthSecondRear.Key.Value.Key != 0)
                                // блокируем доступ к таблице длин стежков
                                lock (tableKeys[(int)TableKind.StitchLengthSecond])
                                    // добавляем ключ таблицы к коллекции длин стежков
                                    tableKeys[(int)TableKind.StitchLengthSecond].Add(stitchLengthSecondRear.Key.Value);
                            // выходим из обработки
                            break;

                        // если обрабатывается данные величины возврата переднего яруса
                        case ControlDataKind.ReclaimingFront:
                            // обрабатываем таблицу величины возврата переднего яруса
                            var reclaimingFront = row.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
                            // если в таблице используется величина возврата
                            if (reclaimingFront.Key.HasValue && reclaimingFront.Key.Value.Key != 0)
                                // блокируем доступ к таблице таблице переднего яруса
                                lock (tableKeys[(int)TableKind.Reclaiming])
                                    // добавляем ключ таблицы к таблице переднего яруса
                                    tableKeys[(int)TableKind.Reclaiming].Add(reclaimingFront.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается данные величины возврата заднего яруса
                        case ControlDataKind.ReclaimingRear:
                            // обрабатываем таблицу величины возврата заднего яруса
                            var reclaimingRear = row.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
                            // если в таблице используется величина возврата
                            if (reclaimingRear.Key.HasValue && reclaimingRear.Key.Value.Key != 0)
                                // блокируем доступ к таблице таблице заднего яруса
                                lock (tableKeys[(int)TableKind.Reclaiming])
                                    // добавляем ключ таблицы к таблице заднего яруса
                                    tableKeys[(int)TableKind.Reclaiming].Add(reclaimingRear.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица ydi
                        case ControlDataKind.Ydi:
                            // обрабатываем таблицу ydi
                            var ydi = row.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);
                            // если в таблице используется
                            if (ydi.Key.HasValue && ydi.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.Ydi])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.Ydi].Add(ydi.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица коррекции диаметра пружины платины
                        case ControlDataKind.PresserFootCorrection:
                            // обрабатываем таблицу коррекции диаметра пружины платины
                            var presserFootCorrection = row.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                            // если в таблице используется коррекция диаметра пружины платины
                            if (presserFootCorrection.Key.HasValue && presserFootCorrection.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.PresserFootCorrection])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.PresserFootCorrection].Add(presserFootCorrection.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица коррекции расстояния между игольницами
                        case ControlDataKind.NeedleBedDistance:
                            // обрабатываем таблицу коррекции расстояния между игольницами
                            var distance = row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
                            // если в таблице используется коррекции расстояния между игольницами
                            if (distance.Key.HasValue && distance.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.NeedleBedDistance])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.NeedleBedDistance].Add(distance.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица YPI
                        case ControlDataKind.Ypi:
                            // обрабатываем таблицу YPI
                            var ypi = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
                            // если в таблице используется YPI
                            if (ypi.Key.HasValue && ypi.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.Ypi])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.Ypi].Add(ypi.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица YCI
                        case ControlDataKind.Yci:
                            // обрабатываем таблицу YCI
                            var yci = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
                            // если в таблице используется YCI
                            if (yci.Key.HasValue && yci.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.Yci])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.Yci].Add(yci.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица YCLI
                        case ControlDataKind.Ycli:
                            // обрабатываем таблицу YCLI
                            var ycli = row.GetOrDefault<IControlDataYcli>(ControlDataKind.Ycli);
                            // если в таблице используется YCLI
                            if (ycli.Key.HasValue && ycli.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.Ycli])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.Ycli].Add(ycli.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается протокол строк вывода
                        case ControlDataKind.RowRangeMarks:
                            // обрабатываем таблицу используемых меток вывода
                            var outputReference = row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks);
                            // запоминаем используемые метки вывода
                            foreach (var markKey in outputReference.Keys)
                                // блокируем доступ к таблице маркеров отрисовки
                                lock (tableKeys[(int)TableKind.RowRangeMark])
                                    // добавляем ссылку на маркер
                                    tableKeys[(int)TableKind.RowRangeMark].Add(markKey);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица коррекции задвижки
                        case ControlDataKind.RackingCorrection:
                            // обрабатываем таблицу коррекции задвижки
                            var rackingCorrection = row.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
                            // если в таблице используется UVTO
                            if (rackingCorrection.Key.HasValue && rackingCorrection.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.RackingCorrection])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.RackingCorrection].Add(rackingCorrection.Key.Value);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица поставщика данных
                        case ControlDataKind.Fournisseur:
                            // обрабатываем таблицу поставщика данных
                            var provider = row.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                            // если в таблице используется поставщик данных
                            if (provider.Key.HasValue && provider.Key.Value.Key != 0)
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.FournisseurIndex])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.FournisseurIndex].Add(provider.Key.Value);

                            // выходим из обработки
                            break;
                    }
                }
                #endregion

                #region обрабатываем используемые данные игл строки
                // проходим все используемые данные иглы
                foreach (var usedNeedleData in row.UsedNeedleData)
                {
                    // в зависимости от типа данных иглы
                    switch (usedNeedleData)
                    {
                        // если обрабатывается комбинация решеток
                        case NeedleDataKind.FormModuleKey:
                            // обрабатываем комбинацию решеток строки
                            var me = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
                            // блокируем доступ к комбинации решетки
                            lock (keKeys)
                                // проходим все возможные варианты комбинаций
                                foreach (var key in me.Occurrences)
                                    // если ключ используется
                                    if (key.Key != 0) keKeys.Add(key.UnFlaggedKey);

                            // выходим из обработки
                            break;

                        // если обрабатывается комбинация решеток С ПРИНЯТИЕМ В РАСЧЕТ ПЕРВОГО УРОВНЯ
                        case NeedleDataKind.FormModuleKeyL1:
                            // обрабатываем комбинацию решеток строки
                            var l1 = row.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1);
                            // блокируем доступ к комбинации решетки
                            lock (keKeys)
                                // проходим все возможные варианты комбинаций
                                foreach (var key in l1.Occurrences)
                                    // если ключ используется
                                    if (key.Key != 0) keKeys.Add(key.UnFlaggedKey);

                            // выходим из обработки
                            break;

                        // если обрабатывается метка комбинации решеток
                        case NeedleDataKind.FormMarkKey:
                            // обрабатываем метку комбинации решеток строки
                            var mt = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey);
                            // блокируем доступ к таблице меток
                            lock (tableKeys[(int)TableKind.FormMarks])
                                // проходим все возможные варианты комбинаций
                                foreach (var key in mt.Occurrences)
                                    // если ключ используется)
                                    if (key.Key != 0) tableKeys[(int)TableKind.FormMarks].Add(key);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора переднего цвета
                        case NeedleDataKind.FormBorderColorKey:
                            // обрабатываем таблицу выбора переднего цвета строки
                            var mu = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
                            // блокируем доступ к таблице цветов
                            lock (tableKeys[(int)TableKind.FormBorderColor])
                                // проходим все возможные варианты комбинаций
                                foreach (var key in mu.Occurrences)
                                    // если ключ используется)
                                    if (key.Key != 0) tableKeys[(int)TableKind.FormBorderColor].Add(key);

                            // выходим из обработки
                            break;

                        // если обрабатывается комбинация нитеводителей
                        case NeedleDataKind.KeKey:
                            // обрабатываем комбинацию нитеводителей строки
                            var md = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                            // блокируем доступ к комбинации нитеводителей
                            lock (keKeys)
                                // проходим все возможные варианты комбинаций
                                foreach (var key in md.Occurrences)
                                    // если ключ используется)
                                    if (key.Key != 0) keKeys.Add(key.UnFlaggedKey);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора цвета переднего яруса
                        case NeedleDataKind.ColorIndexFront:
                            // мы обработали ссылки
                            f = true;

                            // обрабатываем индексы цвета переднего яруса строки
                            var np = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                            // блокируем доступ к таблице цветов
                            lock (tableKeys[(int)TableKind.Color])
                            {
                                // проходим все возможные варианты комбинаций
                                foreach (var key in np.Occurrences)
                                {
                                    // если ключ используется)
                                    if (key.Key != 0)
                                    {
                                        // добавляем ключ цвета к коллекции использования
                                        tableKeys[(int)TableKind.Color].Add(key);

                                        // если используется явная система цветов
                                        if (key.GetTableColorType() == TableColorTypes.MultiSystemColor)
                                            // если мульти графика определена
                                            if (PatternProject.TableMultiSystemColor.ContainsKey(key))
                                                // проходим все возможные цвета
                                                foreach (var k in PatternProject.TableMultiSystemColor[key].ColorKeys)
                                                    // добавляем ключ цвета к коллекции использования
                                                    tableKeys[(int)TableKind.Color].Add(k);

                                        // если используется цвет платирования
                                        if (key.GetTableColorType() == TableColorTypes.PlatingColor)
                                            // если мульти графика определена
                                            if (PatternProject.TablePlatingColor.ContainsKey(key))
                                            {
                                                // запоминаем ключ таблицы
                                                var t = PatternProject.TablePlatingColor[key];
                                                // проходим все возможные цвета
                                                foreach (var k in t.ColorKeys)
                                                    // добавляем ключ цвета к коллекции использования
                                                    tableKeys[(int)TableKind.Color].Add(k);
                                                // блокируем доступ к таблице Ypi
                                                lock (tableKeys[(int)TableKind.Ypi])
                                                    // проходим все возможные Ypi
                                                    foreach (var k in t.YpiKeys)
                                                        // добавляем ключ Ypi к коллекции использования
                                                        tableKeys[(int)TableKind.Ypi].Add(k);
                                            }
                                    }
                                }
                            }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора цвета заднего яруса
                        case NeedleDataKind.ColorIndexRear:
                            // мы обработали ссылки
                            r = true;

                            // обрабатываем индексы цвета заднего яруса строки
                            var nb = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);
                            // блокируем доступ к таблице цветов
                            lock (tableKeys[(int)TableKind.Color])
                            {
                                // проходим все возможные варианты комбинаций
                                foreach (var key in nb.Occurrences)
                                {
                                    // если ключ используется)
                                    if (key.Key != 0)
                                    {
                                        // добавляем ключ цвета к коллекции использования
                                        tableKeys[(int)TableKind.Color].Add(key);

                                        // если используется явная система цветов
                                        if (key.GetTableColorType() == TableColorTypes.MultiSystemColor)
                                            // если мульти графика определена
                                            if (PatternProject.TableMultiSystemColor.ContainsKey(key))
                                                // проходим все возможные цвета
                                                foreach (var k in PatternProject.TableMultiSystemColor[key].ColorKeys)

                                                    // добавляем ключ цвета к коллекции использования
                                                    tableKeys[(int)TableKind.Color].Add(k);

                                        // если используется цвет платирования
                                        if (key.GetTableColorType() == TableColorTypes.PlatingColor)
                                            // если мульти графика определена
                                            if (PatternProject.TablePlatingColor.ContainsKey(key))
                                            {
                                                // запоминаем ссылки на таблицу
                                                var t = PatternProject.TablePlatingColor[key];
                                                // проходим все возможные цвета
                                                foreach (var k in t.ColorKeys)
                                                    // добавляем ключ цвета к коллекции использования
                                                    tableKeys[(int)TableKind.Color].Add(k);
                                                // блокируем доступ к таблице Ypi
                                                lock (tableKeys[(int)TableKind.Ypi])
                                                    // проходим все возможные Ypi
                                                    foreach (var k in t.YpiKeys)
                                                        // добавляем ключ Ypi к коллекции использования
                                                        tableKeys[(int)TableKind.Ypi].Add(k);
                                            }
                                    }
                                }
                            }

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора индексов длины стежков
                        case NeedleDataKind.StitchLengthIndexFront:
                        // Front and rear stitch-length indices share this body, and the data is
                        // fetched with usedNeedleData rather than a fixed kind, so each label
                        // reads its own row data. If the two are ever split into separate cases,
                        // each must pass its own kind. Both feed the same TableStitchLength set
                        // that the row's control-data stitch lengths and the state defaults also
                        // fill. Because rows run in parallel, every write to that set must take
                        // the same per-set lock. Keys whose Key is 0 are skipped. Unlike the
                        // jacquard and module keys, these keys are stored as they are, not through
                        // UnFlaggedKey, which matches how the state's default stitch-length
                        // indices are added above.
                        case NeedleDataKind.StitchLengthIndexRear:
                            // обрабатываем индексы длины стежков строки
                            var nj = row.GetOrDefault<INeedleDataStitchLengthIndex>(usedNeedleData);
                            // блокируем доступ к таблице длин стежков
                            lock (tableKeys[(int)TableKind.StitchLength])
                                // проходим все возможные варианты комбинаций
                                foreach (var key in nj.Occurrences)
                                    // если ключ используется)
                                    if (key.Key != 0) tableKeys[(int)TableKind.StitchLength].Add(key);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора индексов жаккарда
                        case NeedleDataKind.JacquardKey:
                            // обрабатываем индексы жаккарда строки
                            var nd = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                            // блокируем доступ к таблице жаккардов
                            lock (tableKeys[(int)TableKind.Jacquard])
                                // проходим все возможные варианты комбинаций
                                foreach (var key in nd.Occurrences)
                                   // если ключ используется
                                   if (key.Key != 0) tableKeys[(int)TableKind.Jacquard].Add(key.UnFlaggedKey);

                            // выходим из обработки
                            break;

                        // если обрабатывается таблица выбора цвета ЯЦ
                        case NeedleDataKind.WarpYcColorKey:
                            // обрабатываем индексы цвета ЯЦ строки
                            var ys = row.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
                            // блокируем доступ к таблице цветов
                            lock (tableKeys[(int)TableKind.Color])
                            {
                                // проходим все возможные варианты комбинаций
                                foreach (var key in ys.Occurrences)
                                    // если ключ используется)
                                    if (key.Key != 0)
                                    {
                                        // добавляем ключ цвета к коллекции использования
                                        tableKeys[(int)TableKind.Color].Add(key);
                                    }
                            }

                            // выходим из обработки
                            break;
                    }
                }

                // если ссылки формирования цвета переднего яруса нитеводителя не обработаны
                if (!f && defaultNeedleData.DefaultColorIndexFrontValue.Key != 0)
                    // блокируем доступ к таблице цветов
                    lock (tableKeys[(int)TableKind.Color])
                        // добавляем ключ цвета к коллекции использования
                        tableKeys[(int)TableKind.Color].Add(defaultNeedleData.DefaultColorIndexFrontValue);

                // если ссылки формирования цвета заднего яруса нитеводителя не обработаны
                if (!r && defaultNeedleData.DefaultColorIndexRearValue.Key != 0)
                    // блокируем доступ к таблице цветов
                    lock (tableKeys[(int)TableKind.Color])
                        // добавляем ключ цвета к коллекции использования
                        tableKeys[(int)TableKind.Color].Add(defaultNeedleData.DefaultColorIndexRearValue);
                #endregion
            });
            #endregion

            #region обрабатываем используемые ссылки на таблицы для каждого столбца
            // запускаем многопоточную обработку столбцов
            Parallel.ForEach(columns, (column) =>
            {
                // проходим все используемые данные
                foreach (var usedControlData in column.UsedControlData)
                {
                    // в зависимости от типа управляющих данных
                    switch (usedControlData)
                    {
                        // если обрабатывается циклы переключения столбца
                        case ControlDataKind.ColumnCycles:
                            // обрабатываем таблицу циклов столбца
                            var columnCounts = column.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);

                            // проходим все ключи таблиц
                            foreach (var key in columnCounts.Keys)
                            {
                                // блокируем доступ к таблице
                                lock (tableKeys[(int)TableKind.ColumnCycle])
                                    // добавляем ключ таблицы
                                    tableKeys[(int)TableKind.ColumnCycle].Add(key);
                            }

                            // выходим из обработки
                            break;
                    }
                }
            });
            #endregion

            #region добавляем ссылки вложенных ключей таблицы
            // берем таблицу жаккардов
            var TableJacquard = PatternProject.TableJacquard;
            // проходим все ссылки на жаккарды
            foreach (var jacquard in tableKeys[(int)TableKind.Jacquard])
                // если таблица определена
                if (TableJacquard.TryGetValue(jacquard, out var table))
                    // проходим все ссылки на музыкальные ссылки
                    foreach (var item in table.ColorSequence1Items)
                        // добавляем ссылки на таблицу цветов
                        tableKeys[(int)TableKind.Color].Add(item.ColorKey);

            // добавляем собранные ссылки на комбинации
            usedInformation.AddModuleReferences(keKeys, this);
            // добавляем ссылки на комбинации решеток
            usedInformation.AddColorArrangementReferences(caKeys, this);
            // добавляем ссылки на комбинации нитеводителий
            usedInformation.AddModuleArrangementReferences(kaKeys, this);
            // добавляем ссылки на таблицы
            usedInformation.AddTableReferences(tableKeys, this);
            #endregion
            #endregion
        }

        #endregion
    }
    #endregion
}
