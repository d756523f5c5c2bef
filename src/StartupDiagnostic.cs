/*
 * Turns a launcher startup failure into a message for the user. Parse pulls the failure code out
 * of a line that starts with "LAUNCHER_START_FAILED ". Message maps that code, plus the port, to
 * French text, or to Arabic text when requested. Both Message overloads recognise the same set of
 * codes and fall back to a generic message for anything else.
 */
using System;

namespace TordaRel {
public static class StartupDiagnostic {
  /// <summary>
  /// With arabic false this only forwards to the two-argument overload, so both languages resolve
  /// the same codes. A null code matches no case label and takes the default branch.
  /// </summary>
  public static string Message(string code,int port,bool arabic){
    if(!arabic) return Message(code,port);
    switch(code){
      // The port is the only value inserted into any message, and only for EADDRINUSE. For
      // example, port 8080 yields text that names 8080.
      case "EADDRINUSE":return "المنفذ "+port+" مستخدم. أغلق النسخة الأخرى بالطريقة العادية دون حذف أي بيانات.";
      case "EXISTING_DATABASE_SECRET_MISSING":return "مفتاح البيانات مفقود أو فارغ. لا تُنشئ قاعدة جديدة. استعد المفتاح الأصلي من نسخة موثوقة بمساعدة الدعم.";
      case "LEGACY_DATA_REQUIRES_VERIFIED_TRANSFER":return "توجد بيانات في مجلد سابق وتحتاج إلى نقل متحقق منه. لن تُستبدل بقاعدة فارغة.";
      case "ENOSPC":return "مساحة القرص غير كافية. حرر مساحة خارج مجلد بيانات العيادة ونسخها الاحتياطية ثم أعد التشغيل.";
      case "EACCES":case "EPERM":return "رُفض الوصول إلى الملفات. تحقق من الصلاحيات وتقرير الحماية دون تعطيل مكافح الفيروسات أو حذف البيانات.";
      case "ENOENT":case "MODULE_NOT_FOUND":case "ERR_DLOPEN_FAILED":return "ملف مطلوب مفقود أو غير قابل للتحميل. اطلب فحص التثبيت وبيانات العيادة قبل إعادة التثبيت.";
      case "LAUNCHER_BACKUP_INVALID":case "LAUNCHER_BACKUP_SECRET_INVALID":return "تعذر التحقق من النسخة الاحتياطية. أُوقف التشغيل لحماية البيانات. احتفظ بالملفات وتواصل مع الدعم.";
      case "DATABASE_BUSY":return "قاعدة البيانات مشغولة. أغلق التطبيق الآخر الذي يستعملها بالطريقة العادية ثم أعد المحاولة.";
      case "DATABASE_INVALID":case "DATABASE_ERROR":return "تعذر فتح قاعدة البيانات أو التحقق منها. لا تستبدلها واحتفظ بالملفات للتشخيص والاسترجاع المتحقق منه.";
      case "APPDATA_UNAVAILABLE":return "مجلد بيانات Windows غير متاح. تحقق من استعمال حساب Windows المعتاد.";
      case "INVALID_PORT":case "LAUNCHER_REQUIRED":return "إعداد التشغيل غير صحيح. استعمل اختصار Launcher واطلب فحص التثبيت.";
      // Reached by null, by unknown codes, and by the "STARTUP_FAILED" that Parse returns for a
      // malformed code.
      default:return "تعذر تشغيل الخادم. راجع launcher-startup.log مع الدعم لتحديد السبب. لا تستبدل قاعدة البيانات.";
    }
  }
  /// <summary>
  /// The case labels here mirror the Arabic overload. A code added to only one of the two overloads
  /// falls to the default message in the other.
  /// </summary>
  public static string Message(string code,int port){
    switch(code){
      case "EADDRINUSE":return "Le port "+port+" est déjà utilisé. Fermez normalement l'autre version de la clinique; ne supprimez aucune donnée.";
      case "EXISTING_DATABASE_SECRET_MISSING":return "Clé de données absente ou vide. Ne recréez pas la base. Faites restaurer la clé d'origine avec une sauvegarde vérifiée par le support.";
      case "LEGACY_DATA_REQUIRES_VERIFIED_TRANSFER":return "Des données existent dans un ancien dossier. Un transfert vérifié est nécessaire; aucune base vide ne sera créée à leur place.";
      case "ENOSPC":return "Espace disque insuffisant. Libérez de l'espace hors des données et sauvegardes de la clinique, puis relancez.";
      case "EACCES":case "EPERM":return "Accès aux fichiers refusé. Faites vérifier les droits et le rapport de sécurité, sans désactiver l'antivirus ni supprimer les données.";
      case "ENOENT":case "MODULE_NOT_FOUND":case "ERR_DLOPEN_FAILED":return "Un fichier requis est absent ou ne peut pas être chargé. Faites vérifier l'installation et les fichiers de données par le support avant de réinstaller.";
      case "LAUNCHER_BACKUP_INVALID":case "LAUNCHER_BACKUP_SECRET_INVALID":return "La sauvegarde préalable n'a pas pu être validée. Démarrage bloqué pour protéger les données; conservez les fichiers et contactez le support.";
      case "DATABASE_BUSY":return "La base est occupée. Fermez normalement l'autre application qui utilise la clinique, puis réessayez.";
      case "DATABASE_INVALID":case "DATABASE_ERROR":return "La base ne peut pas être vérifiée ou ouverte. Ne la remplacez pas; conservez les fichiers pour diagnostic et restauration vérifiée.";
      case "APPDATA_UNAVAILABLE":return "Le dossier de données Windows est inaccessible. Vérifiez le compte Windows habituel avec le support.";
      case "INVALID_PORT":case "LAUNCHER_REQUIRED":return "Configuration de lancement incorrecte. Utilisez le raccourci du Launcher; faites vérifier l'installation.";
      default:return "Le serveur n'a pas pu démarrer. Consultez launcher-startup.log avec le support. La cause n'est pas encore identifiée; ne remplacez pas la base.";
    }
  }
  /// <summary>
  /// Returns null when the line is not a startup failure line, the code when it is well formed, and
  /// "STARTUP_FAILED" otherwise. For example, "LAUNCHER_START_FAILED DATABASE_BUSY" gives
  /// "DATABASE_BUSY", and "LAUNCHER_START_FAILED ENOSPC 2" gives "STARTUP_FAILED".
  /// </summary>
  public static string Parse(string line){
    // Ordinal comparison makes the prefix match independent of culture. The prefix includes the
    // trailing space, so a bare "LAUNCHER_START_FAILED" returns null rather than an empty code.
    if(line==null || !line.StartsWith("LAUNCHER_START_FAILED ",StringComparison.Ordinal)) return null;
    string c=line.Substring("LAUNCHER_START_FAILED ".Length);
    // An empty code, or one over 64 characters, is reported as the generic failure instead of
    // being passed on.
    if(c.Length==0 || c.Length>64) return "STARTUP_FAILED";
    // Only A to Z and underscore are accepted. Lowercase letters, digits, spaces and trailing
    // characters such as a carriage return all collapse to "STARTUP_FAILED", which Message renders
    // with its default text.
    foreach(char ch in c) if(!((ch>='A'&&ch<='Z')||ch=='_')) return "STARTUP_FAILED";
    return c;
  }
}
}
