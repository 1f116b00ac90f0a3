/*
 * Picks a column index from the current UI language once, when the type is initialized, and uses
 * it to look up text for an installer and uninstaller in a table keyed by message name. T turns a
 * key into text. It falls back first to the English column and then to the key itself. F passes
 * that text to string.Format as a composite format template. The static field L is declared above
 * All, so it is initialized first; this works only because Pick reads nothing from the table.
 */
using System.Collections.Generic;
using System.Globalization;

namespace RalveVel
{
    // Texts.T("key") picks a string based on the Windows display language.
    // If your language is not in the list, the English text is used.
    internal static class Texts
    {
        /// <summary>
        /// Turns the current UI culture's language code into a position within each row of All, so
        /// these numbers must match the order of strings in every row: 0 English, 1 Bulgarian, and
        /// so on up to 11 Turkish. The region part of the culture is ignored, so pt-BR and pt-PT
        /// both give 9, and zh-CN and zh-TW both give 3, which selects the simplified Chinese text.
        /// </summary>
        private static int Pick()
        {
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "bg": return 1; // Bulgarian
                case "vi": return 2; // Vietnamese
                case "zh": return 3; // Chinese
                case "ru": return 4; // Russian
                case "th": return 5; // Thai
                case "es": return 6; // Spanish
                case "az": return 7; // Azerbaijani
                // Both "tl" and "fil" fall through to column 8, so the Filipino text is shown
                // whichever of the two codes the system reports.
                case "tl":
                case "fil": return 8; // Filipino
                case "pt": return 9; // Portuguese
                case "ko": return 10; // Korean
                case "tr": return 11; // Turkish
                // Any language not listed, including the invariant culture whose code is "iv",
                // gets column 0.
                default: return 0; // English
            }
        }

        /// <summary>
        /// Read once, on first use of the class, so changing CurrentUICulture later in the same
        /// process does not change the language T returns. Pick must never read All, because All is
        /// declared below this field and would still be null while this initializer runs.
        /// </summary>
        private static readonly int L = Pick();

        /// <summary>
        /// Looks up the row for the key, then takes column L of that row. For example, with L = 6
        /// (Spanish), T("b.close") returns "Cerrar" and T("no.such.key") returns "no.such.key"
        /// unchanged. A null key makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static string T(string key)
        {
            string[] row;
            // An unknown key is returned as it is, so a mistyped key shows up on screen as raw
            // text instead of throwing.
            if (!All.TryGetValue(key, out row)) return key;
            // A null or empty cell in the chosen column falls back to English, so a row may leave
            // a language blank. A row with fewer than L + 1 entries would throw
            // IndexOutOfRangeException instead, so every row needs a cell for each of the 12
            // columns, in Pick's order.
            if (!string.IsNullOrEmpty(row[L])) return row[L];
            // Column 0 holds the English text and is the last fallback for a key that exists in
            // the table.
            return row[0];
        }

        /// <summary>
        /// Fills the {0} and {1} placeholders of the localized template with args. The text is
        /// chosen by CurrentUICulture, but because no format provider is passed, the arguments are
        /// formatted with CurrentCulture, and the two cultures can differ. For example, in English,
        /// F("e.disk", "C:", 40) gives "Not enough free space on drive C:. AlnoVio needs about 40
        /// GB." Passing fewer args than the template's highest placeholder needs throws
        /// FormatException.
        /// </summary>
        public static string F(string key, params object[] args)
        {
            // For an unknown key, the key itself becomes the format string, so any braces in it
            // would be read as placeholders.
            return string.Format(T(key), args);
        }

        /// <summary>
        /// Maps each message key to a row of localized strings indexed by the column numbers from
        /// Pick. Rows whose text contains {0} or {1} are meant for F; T would return those
        /// placeholders literally. The collection initializer adds entries one by one, so a
        /// duplicate key throws ArgumentException while the type is being initialized. That
        /// surfaces as a TypeInitializationException on the first call to T or F. The hostname
        /// inside the network messages is plain text and is not used for any connection here.
        /// </summary>
        private static readonly Dictionary<string, string[]> All =
            new Dictionary<string, string[]>
        {
            { "title", new[] { "AlnoVio - Setup",
                "AlnoVio - Инсталиране", "AlnoVio - Cài đặt", "AlnoVio - 安装",
                "AlnoVio - Установка", "AlnoVio - ติดตั้ง", "AlnoVio - Instalación",
                "AlnoVio - Quraşdırma", "AlnoVio - Pag-install",
                "AlnoVio - Instalação", "AlnoVio - 설치", "AlnoVio - Kurulum" } },
            { "connect", new[] { "Connecting to alnovio.example...",
                "Свързване с alnovio.example...", "Đang kết nối tới alnovio.example...",
                "正在连接 alnovio.example...", "Подключение к alnovio.example...",
                "กำลังเชื่อมต่อ alnovio.example...", "Conectando con alnovio.example...",
                "alnovio.example ilə əlaqə qurulur...",
                "Kumokonekta sa alnovio.example...", "Conectando a alnovio.example...",
                "alnovio.example에 연결하는 중...", "alnovio.example'a bağlanılıyor..." } },
            { "download", new[] { "Downloading the launcher... {0}",
                "Сваляне на лаунчъра... {0}", "Đang tải trình khởi chạy... {0}",
                "正在下载启动器... {0}", "Загрузка лаунчера... {0}",
                "กำลังดาวน์โหลดตัวเปิดเกม... {0}",
                "Descargando el launcher... {0}", "Başladıcı yüklənir... {0}",
                "Dina-download ang launcher... {0}",
                "Baixando o launcher... {0}", "런처 다운로드 중... {0}",
                "Başlatıcı indiriliyor... {0}" } },
            { "verify", new[] { "Checking the file...",
                "Проверка на файла...", "Đang kiểm tra tệp...",
                "正在校验文件...", "Проверка файла...",
                "กำลังตรวจสอบไฟล์...", "Comprobando el archivo...",
                "Fayl yoxlanılır...", "Sinusuri ang file...",
                "Verificando o arquivo...", "파일 확인 중...",
                "Dosya kontrol ediliyor..." } },
            { "finish", new[] { "Creating shortcuts...",
                "Създаване на преки пътища...",
                "Đang tạo lối tắt...", "正在创建快捷方式...",
                "Создание ярлыков...", "กำลังสร้างทางลัด...",
                "Creando accesos directos...", "Qısayollar yaradılır...",
                "Gumagawa ng mga shortcut...", "Criando atalhos...",
                "바로 가기 만드는 중...", "Kısayollar oluşturuluyor..." } },
            { "start", new[] { "Starting AlnoVio - the launcher will now download the game.",
                "Стартиране на AlnoVio - лаунчърът ще свали играта.",
                "Đang khởi động AlnoVio - trình khởi chạy sẽ tải trò chơi.",
                "正在启动 AlnoVio - 启动器将下载游戏。",
                "Запуск AlnoVio - лаунчер скачает игру.",
                "กำลังเปิด AlnoVio - ตัวเปิดเกมจะดาวน์โหลดเกม",
                "Iniciando AlnoVio - el launcher descargará el juego.",
                "AlnoVio başladılır - başladıcı oyunu yükləyəcək.",
                "Sinisimulan ang AlnoVio - ida-download ng launcher ang laro.",
                "Iniciando o AlnoVio - o launcher vai baixar o jogo.",
                "AlnoVio 시작 중 - 런처가 게임을 다운로드합니다.",
                "AlnoVio başlatılıyor - başlatıcı oyunu indirecek." } },
            { "where", new[] { "Folder: {0}", "Папка: {0}", "Thư mục: {0}",
                "文件夹：{0}", "Папка: {0}", "โฟลเดอร์: {0}",
                "Carpeta: {0}", "Qovluq: {0}", "Folder: {0}",
                "Pasta: {0}", "폴더: {0}", "Klasör: {0}" } },
            { "e.net", new[] { "Could not reach alnovio.example. Check your internet connection and try again.",
                "Няма връзка с alnovio.example. Провери интернета и опитай пак.",
                "Không thể kết nối alnovio.example. Hãy kiểm tra kết nối Internet và thử lại.",
                "无法连接 alnovio.example。请检查网络连接后重试。",
                "Не удалось связаться с alnovio.example. Проверьте интернет и попробуйте снова.",
                "ไม่สามารถเชื่อมต่อ alnovio.example ได้ ตรวจสอบอินเทอร์เน็ตแล้วลองอีกครั้ง",
                "No se pudo conectar con alnovio.example. Revisa tu conexión a Internet e inténtalo de nuevo.",
                "alnovio.example ilə əlaqə yaratmaq mümkün olmadı. İnterneti yoxlayın və yenidən cəhd edin.",
                "Hindi maabot ang alnovio.example. Suriin ang internet at subukang muli.",
                "Não foi possível acessar alnovio.example. Verifique sua internet e tente novamente.",
                "alnovio.example에 연결할 수 없습니다. 인터넷 연결을 확인하고 다시 시도하세요.",
                "alnovio.example'a ulaşılamadı. İnternet bağlantınızı kontrol edip tekrar deneyin." } },
            { "e.bad", new[] { "The downloaded file did not pass the check and was deleted. Please try again.",
                "Сваленият файл не мина проверката и беше изтрит. Опитай пак.",
                "Tệp đã tải không vượt qua kiểm tra và đã bị xóa. Vui lòng thử lại.",
                "下载的文件未通过校验，已被删除。请重试。",
                "Скачанный файл не прошёл проверку и удалён. Попробуйте снова.",
                "ไฟล์ที่ดาวน์โหลดไม่ผ่านการตรวจสอบและถูกลบแล้ว กรุณาลองอีกครั้ง",
                "El archivo descargado no pasó la comprobación y se eliminó. Inténtalo de nuevo.",
                "Yüklənmiş fayl yoxlamadan keçmədi və silindi. Yenidən cəhd edin.",
                "Hindi pumasa sa pagsusuri ang na-download na file at binura ito. Subukang muli.",
                "O arquivo baixado não passou na verificação e foi apagado. Tente novamente.",
                "다운로드한 파일이 확인을 통과하지 못해 삭제되었습니다. 다시 시도하세요.",
                "İndirilen dosya kontrolden geçemedi ve silindi. Lütfen tekrar deneyin." } },
            { "e.disk", new[] { "Not enough free space on drive {0}. AlnoVio needs about {1} GB.",
                "Няма достатъчно място на диск {0}. AlnoVio иска около {1} GB.",
                "Không đủ dung lượng trống trên ổ {0}. AlnoVio cần khoảng {1} GB.",
                "驱动器 {0} 空间不足。AlnoVio 大约需要 {1} GB。",
                "Недостаточно места на диске {0}. AlnoVio нужно около {1} ГБ.",
                "พื้นที่ว่างในไดรฟ์ {0} ไม่พอ AlnoVio ต้องการประมาณ {1} GB",
                "No hay suficiente espacio libre en la unidad {0}. AlnoVio necesita unos {1} GB.",
                "{0} diskində kifayət qədər boş yer yoxdur. AlnoVio təxminən {1} GB tələb edir.",
                "Kulang ang bakanteng espasyo sa drive {0}. Kailangan ng AlnoVio ng mga {1} GB.",
                "Espaço livre insuficiente na unidade {0}. O AlnoVio precisa de cerca de {1} GB.",
                "{0} 드라이브의 여유 공간이 부족합니다. AlnoVio에는 약 {1}GB가 필요합니다.",
                "{0} sürücüsünde yeterli boş alan yok. AlnoVio yaklaşık {1} GB gerektirir." } },
            { "e.other", new[] { "Something went wrong: {0}",
                "Нещо се обърка: {0}", "Đã xảy ra lỗi: {0}",
                "出现错误：{0}", "Что-то пошло не так: {0}",
                "เกิดข้อผิดพลาด: {0}", "Algo salió mal: {0}",
                "Xəta baş verdi: {0}", "May nagkamali: {0}",
                "Algo deu errado: {0}", "문제가 발생했습니다: {0}",
                "Bir şeyler ters gitti: {0}" } },
            { "b.retry", new[] { "Try again", "Опитай пак", "Thử lại", "重试",
                "Повторить", "ลองอีกครั้ง", "Reintentar", "Yenidən cəhd et",
                "Subukang muli", "Tentar novamente", "다시 시도", "Tekrar dene" } },
            { "b.cancel", new[] { "Cancel", "Отказ", "Hủy", "取消",
                "Отмена", "ยกเลิก", "Cancelar", "Ləğv et", "Kanselahin",
                "Cancelar", "취소", "İptal" } },
            { "b.close", new[] { "Close", "Затвори", "Đóng", "关闭", "Закрыть",
                "ปิด", "Cerrar", "Bağla", "Isara", "Fechar", "닫기", "Kapat" } },
            { "u.title", new[] { "AlnoVio - Uninstall",
                "AlnoVio - Премахване", "AlnoVio - Gỡ cài đặt", "AlnoVio - 卸载",
                "AlnoVio - Удаление", "AlnoVio - ถอนการติดตั้ง", "AlnoVio - Desinstalar",
                "AlnoVio - Silmə", "AlnoVio - I-uninstall", "AlnoVio - Desinstalar",
                "AlnoVio - 제거", "AlnoVio - Kaldır" } },
            { "u.ask", new[] { "Remove AlnoVio and all its game files from this computer?",
                "Да премахна ли AlnoVio и всички файлове на играта от този компютър?",
                "Gỡ AlnoVio và toàn bộ tệp trò chơi khỏi máy tính này?",
                "要从此电脑删除 AlnoVio 及其所有游戏文件吗？",
                "Удалить AlnoVio и все файлы игры с этого компьютера?",
                "ลบ AlnoVio และไฟล์เกมทั้งหมดออกจากคอมพิวเตอร์นี้หรือไม่?",
                "¿Quitar AlnoVio y todos sus archivos de juego de este equipo?",
                "AlnoVio və bütün oyun faylları bu kompüterdən silinsin?",
                "Alisin ang AlnoVio at lahat ng file ng laro sa computer na ito?",
                "Remover o AlnoVio e todos os arquivos do jogo deste computador?",
                "이 컴퓨터에서 AlnoVio와 모든 게임 파일을 제거할까요?",
                "AlnoVio ve tüm oyun dosyaları bu bilgisayardan kaldırılsın mı?" } },
            { "u.running", new[] { "AlnoVio is running. Close the game and the launcher and continue?",
                "AlnoVio работи. Да затворя ли играта и лаунчъра и да продължа?",
                "AlnoVio đang chạy. Đóng trò chơi và trình khởi chạy rồi tiếp tục?",
                "AlnoVio 正在运行。关闭游戏和启动器并继续吗？",
                "AlnoVio запущен. Закрыть игру и лаунчер и продолжить?",
                "AlnoVio กำลังทำงานอยู่ ปิดเกมและตัวเปิดเกมแล้วดำเนินการต่อหรือไม่?",
                "AlnoVio se está ejecutando. ¿Cerrar el juego y el launcher y continuar?",
                "AlnoVio işləyir. Oyun və başladıcı bağlanıb davam edilsin?",
                "Tumatakbo ang AlnoVio. Isara ang laro at launcher at magpatuloy?",
                "O AlnoVio está em execução. Fechar o jogo e o launcher e continuar?",
                "AlnoVio가 실행 중입니다. 게임과 런처를 닫고 계속할까요?",
                "AlnoVio çalışıyor. Oyun ve başlatıcı kapatılıp devam edilsin mi?" } },
            { "u.done", new[] { "AlnoVio has been removed.", "AlnoVio е премахнат.",
                "Đã gỡ AlnoVio.", "AlnoVio 已删除。", "AlnoVio удалён.",
                "ลบ AlnoVio แล้ว", "AlnoVio se ha eliminado.", "AlnoVio silindi.",
                "Naalis na ang AlnoVio.", "O AlnoVio foi removido.",
                "AlnoVio가 제거되었습니다.", "AlnoVio kaldırıldı." } }
        };
    }
}
