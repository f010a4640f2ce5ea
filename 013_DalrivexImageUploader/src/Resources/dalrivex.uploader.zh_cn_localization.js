/* Placeholder for the uploader client localization script (zh_cn). */
